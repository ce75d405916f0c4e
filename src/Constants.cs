/*
 * Holds the string keys and numeric values that the config reading and validation code compares
 * against, grouped by config section. Also holds the SetupAPI constants used with the declarations
 * in SetUpApiFunctions, and the vendor return codes as an enum.
 */
using System;

namespace ConfigParserAndValidator
{
    /// <summary>
    /// Section and key names of the config file in lower case, the SetupAPI values used to read it
    /// and the vendor return codes.
    /// </summary>
    class Constants
    {
        //Keywords
        public const String ADDITIONAL_PARAMETERS = "additional_parameters";
        /// <summary>
        /// These are section names, unlike the key names in the groups below. The values ending in
        /// _BEHAVIOR are behavior names rather than sections.
        /// </summary>
        public const String MUP_XML = "mup_xml";
        public const String PRE_INSTALLER_DETAILS = "pre_installer_details";
        public const String POST_INSTALLER_DETAILS = "post_installer_details";
        public const String VENDOR_INSTALLER_DETAILS = "vendor_installer_details";
        public const String ERROR_CODES = "error_codes";
        public const String ATTENDED_BEHAVIOR = "attended";
        public const String UNATTENDED_BEHAVIOR = "unattended";
        public const String EXTRACTDRIVERS_BEHAVIOR = "extractdrivers";
        public const String FRESHINSTALL_BEHAVIOR = "freshinstall";
        public const String DRIVERONLY_BEHAVIOR = "driveronly";
        public const String APPLICATIONONLY_BEHAVIOR = "applicationonly";
        public const String FORCE_BEHAVIOR = "force";
        public const String LOGFILE_BEHAVIOR = "logfile";
        public const String APPX_DETAILS = "appx_details";
        public const String APPX_CONFIG = "appx_config";

        // Additional Parameters
        public const String COMPONENT_ID = "componentid";
        public const String PACKAGE_VERSION = "packageversion";
        public const String SUBSYSTEM = "subsystem";
        public const String STAGING_DELAY = "stagingdelay";
        public const String SUPPORTED_DEVICES_NAMES = "supporteddevicenames";
        public const String DRIVER_NAME = "drivername";

        // MUP XML
        public const String MUP_XML_PATH = "mupxmlpath";

        // Pre/Post installer
        public const String EXE_PATH = "exepath";
        public const String CMD_PARAM = "cmdparam";

        // Vendor Installer
        public const String EXE_ARCHITECTURE = "exearchitecture";
        public const String TIMEOUT = "timeout";

        // Appx Config
        public const String STATIC_WITHIN_ARCHIVE = "staticwithinarchive";
        public const String MAIN_APPX = "mainappx";
        public const String FOLDER_NAME = "foldername";
        public const String ASSOCIATED_BUILD_NUMBER = "associatebuildnumber";

        // Behavior Page
        public const String INSTALL_USING_TORRITIX_INSTALLER = "installusingdellinstaller";
        public const String OPTION_VALUE = "optionvalue";
        public const String SWITCH = "switch";
        public const String REQUIRES_VALUE = "requiresvalue";
        public const String VALUE = "value";
        public const String CONTAINER_VALUE = "containervalue";
        public const String VALUE_DELIMITER = "valuedelimiter";
        public const String ENCLOSE = "enclose";

        /// <summary>
        /// SetupOpenInfFile returns this value, as an IntPtr, when it cannot open the file, so a
        /// returned handle should be compared with it before use.
        /// </summary>
        public const int INVALID_HANDLE_VALUE = -1;
        /// <summary>
        /// Passed as the InfStyle argument of SetupOpenInfFile. The flags can be combined, so 0x1 |
        /// 0x2 = 3 accepts either style.
        /// </summary>
        public const int INF_STYLE_OLDNT = 0x00000001;  // Legacy 32 bit inf
        public const int INF_STYLE_WIN4 = 0x00000002;   // Windows 9x inf
        /// <summary>
        /// A SetupAPI search-control value saying that the INF name given is a full path. It is
        /// unsigned to match the native DWORD.
        /// </summary>
        public const UInt32 INFINFO_INF_NAME_IS_ABSOLUTE = 0x00000002;

        /// <summary>
        /// Members take implicit values from 0 upward in declaration order, so casting an exit code
        /// of 2 gives REBOOT_REQUIRED. Inserting or reordering members shifts every later code and
        /// breaks that mapping.
        /// </summary>
        public enum vendorReturnCodes
        {
            SUCCESS, 			        //0      
		    ERROR,				        //1	
		    REBOOT_REQUIRED,		    //2      
		    DEP_SOFT_ERROR,		        //3	
		    ERROR_INSTALL_PLATFORM_UNSUPPORTED,	//4      
		    DEP_HARD_ERROR,		        //5
		    REBOOTING_SYSTEM, 	        //6      
		    UNKNOWN_OPTION,		        //7
		    REBOOT_UPDATE_PENDING,	    //8     
		    NO_DOWNGRADE,		        //9      
		    PASSWORD_REQUIRED		    //10
        }

    }
}
