/*
 * Checks a parsed configuration section by section and reports whether it is usable, writing one
 * error line to the CLI log for each problem found. validateConfData is the entry point: it runs
 * the additional-parameter, appx, pre/post installer and vendor installer checks and returns true
 * only when all four pass. Each check reads confParser.configData at call time, so the parser must
 * already hold the data. Each check keeps a local flag that only ever turns false, so in most
 * cases later fields are still checked after an earlier one fails. The pre/post check also copies
 * installer exes into the staging folder as a side effect.
 */
using System;
using Torritix.MupTools.Logging;
using DominionData;

namespace ConfigParserAndValidator
{
    public class ConfigValidator
    {
        /// <summary>
        /// Supplies configData to every check and is set once by the constructor.
        /// </summary>
        ConfigParser confParser;
        /// <summary>
        /// Shared by the checks of one instance; its methods hand back a message through .Result,
        /// where null or empty means the value passed.
        /// </summary>
        AdditionalDetailsValidator additonalDetailsValidator = new AdditionalDetailsValidator();
        VendorInstallerValidator vendorInstallerValidator = new VendorInstallerValidator();
        /// <summary>
        /// Used only by validateMUPSchema to check a legacy MUP XML file.
        /// </summary>
        BrowseDriverPayloadData browseDriverPayloadModel = new BrowseDriverPayloadData();

        /// <summary>
        /// The parser is stored as is, with no null check. A null parser fails at the first check,
        /// and validateConfData catches that exception.
        /// </summary>
        public ConfigValidator(ConfigParser cnfParser)
        {
            confParser = cnfParser;
        }

        public Boolean validateConfData()
        {
            try
            {
                // All four checks run into locals before the results are combined, so errors from
                // every section are logged in one pass instead of stopping at the first failing
                // section.
                Boolean additionalParameters = ValidateAdditionalParameters();
                Boolean appxData = validateAppxParameters();
                Boolean prepostInstaller = prepostInstallerDetails();
                Boolean vendorInstaller = ValidateVendorExeDetails();

                if (additionalParameters && appxData && prepostInstaller && vendorInstaller)
                {
                    return true;
                }
            }
            catch(Exception err)
            {
                // An exception, such as one from a missing section, stops the remaining checks and
                // makes the whole validation return false.
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error during Config Validator " + err.Message, LogLevel.ERROR);
            }
            return false;
        }

        public Boolean ValidateAdditionalParameters()
        {
            Boolean additionalParameters = true;
            // A null or empty result means the value passed. Any other text is the reason, which
            // is logged and makes the result false while the remaining fields are still checked. A
            // null additionalParameters section throws here instead.
            String valResult = additonalDetailsValidator.validateComponentID(confParser.configData.additionalParameters.componentID).Result;
            if (!String.IsNullOrEmpty(valResult))
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in Component ID: " + valResult, LogLevel.ERROR);
                additionalParameters = false;
            }
            valResult = additonalDetailsValidator.validatePackageVersion(confParser.configData.additionalParameters.packageVersion).Result;
            if (!String.IsNullOrEmpty(valResult))
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in Package Version : " + valResult, LogLevel.ERROR);
                additionalParameters = false;
            }
            valResult = additonalDetailsValidator.validateAppliesTo(confParser.configData.additionalParameters.supportedDeviceNames).Result;
            if (!String.IsNullOrEmpty(valResult))
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in supportedDeviceNames : " + valResult, LogLevel.ERROR);
                additionalParameters = false;
            }
            valResult = additonalDetailsValidator.validateDriverName(confParser.configData.additionalParameters.driverName).Result;
            if (!String.IsNullOrEmpty(valResult))
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in driver name : " + valResult, LogLevel.ERROR);
                additionalParameters = false;
            }
            valResult = additonalDetailsValidator.validateStagingDelay(confParser.configData.additionalParameters.stagingDelay).Result;
            if (!String.IsNullOrEmpty(valResult))
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in staging Delay : " + valResult, LogLevel.ERROR);
                additionalParameters = false;
            }
            valResult = additonalDetailsValidator.validateSubsytemValue(confParser.configData.additionalParameters.subSystem).Result;
            if (!String.IsNullOrEmpty(valResult))
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in SubSytem  : " + valResult, LogLevel.ERROR);
                additionalParameters = false;
            }
            return additionalParameters;
        }



        /// <summary>
        /// Pre and post installers are optional, and a missing section or exe path is skipped
        /// without error. An existing path ending in .exe is copied into the staging folder and
        /// overwrites a file of the same name already there; a missing one is left to the command
        /// check, which logs it.
        /// </summary>
        public Boolean prepostInstallerDetails() 
        {
            // Starts true, so a config with neither installer passes this check.
            Boolean prepostInstaller = true;
            if (confParser.configData.preInstaller != null && confParser.configData.preInstaller.exePath != null) {
                // The extension is lower-cased before comparing, so Setup.EXE passes. GetExtension
                // returns an empty string for a path with no extension, and that fails.
                if (!System.IO.Path.GetExtension(confParser.configData.preInstaller.exePath).ToLower().Equals(".exe"))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Pre Installer File should be an exe file.", LogLevel.ERROR);
                    prepostInstaller = false;
                }
                else if (System.IO.File.Exists(confParser.configData.preInstaller.exePath))
                {
                    // The target name is rebuilt with a lower-case extension, so a source named
                    // Setup.EXE is staged as Setup.exe. The copy runs before the command check
                    // below.
                    System.IO.File.Copy(confParser.configData.preInstaller.exePath, System.IO.Path.Combine(DominionData.MyGlobals.WUZip1tempfolderinfo.FullName, System.IO.Path.GetFileNameWithoutExtension(confParser.configData.preInstaller.exePath) + ".exe"), true);
                }
                // Runs even when the extension check failed, so both problems can be logged for
                // one installer.
                String valResult = additonalDetailsValidator.validatePrePostInstallerCmd("pre", confParser.configData.preInstaller.exePath, confParser.configData.preInstaller.CmdParam).Result;
                if (!String.IsNullOrEmpty(valResult))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in preInstaller  : " + valResult, LogLevel.ERROR);
                    prepostInstaller = false;
                }
            }

            // Same steps as the pre installer, with "post" passed to the command check.
            if (confParser.configData.postInstaller != null && confParser.configData.postInstaller.exePath != null)
            {
                if (!System.IO.Path.GetExtension(confParser.configData.postInstaller.exePath).ToLower().Equals(".exe"))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Post Installer File should be an exe file.", LogLevel.ERROR);
                    prepostInstaller = false;
                }
                else if (System.IO.File.Exists(confParser.configData.postInstaller.exePath))
                {
                    System.IO.File.Copy(confParser.configData.postInstaller.exePath, System.IO.Path.Combine(DominionData.MyGlobals.WUZip1tempfolderinfo.FullName, System.IO.Path.GetFileNameWithoutExtension(confParser.configData.postInstaller.exePath) + ".exe"), true);
                }
                String valResult = additonalDetailsValidator.validatePrePostInstallerCmd("post", confParser.configData.postInstaller.exePath, confParser.configData.postInstaller.CmdParam).Result;
                if (!String.IsNullOrEmpty(valResult))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in postInstaller  : " + valResult, LogLevel.ERROR);
                    prepostInstaller = false;
                }
            }
            return prepostInstaller;
        }

        public Boolean ValidateVendorExeDetails()
        {
            Boolean vendorInstaller = true;
            // With no vendor section there is nothing to check, and the method returns true.
            if (confParser.configData.vendorExeData != null) 
            { 
                if (!System.IO.File.Exists(confParser.configData.vendorExeData.exepath))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Path provided for Vendor Installer Exe does not exist", LogLevel.ERROR);
                    vendorInstaller = false;
                }
                // The comparison ignores case, so X64 is accepted. A null architecture compares
                // unequal to both values and is rejected.
                if (String.Compare(confParser.configData.vendorExeData.executableArchitecture, "x86", true) != 0 && String.Compare(confParser.configData.vendorExeData.executableArchitecture, "x64", true) != 0)
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Architecture provided for Vendor Installer Exe should be either x86 or x64.", LogLevel.ERROR);
                    vendorInstaller = false;
                }
                // The source checks below run only when the exe exists and the architecture is
                // valid.
                if (vendorInstaller && System.IO.File.Exists(confParser.configData.vendorExeData.exepath))
                {
                    // Needs either a MUP XML path or both return codes and behaviors. Otherwise it
                    // returns at once, without running either source check.
                    if (String.IsNullOrEmpty(confParser.configData.mupXMLPath) && (confParser.configData.returnCodeDatas == null || confParser.configData.behaviorsData == null))
                    {
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("Either MUP.xml path or ERROR_CODE and BEHAVIORS/PARAMETERS should be provided in config file.", LogLevel.ERROR);
                        vendorInstaller = false;
                        return vendorInstaller;
                    }

                    // Both sources are validated before comparing, so each one logs its own
                    // errors.
                    Boolean vendorInstallerData = ValidateVendorInstallerDetails();
                    Boolean mupXMLData = validateMUPSchema();
                    // Exactly one of the two sources must validate. For example, a valid MUP XML
                    // path with no return codes gives false and true, so vendorInstaller stays
                    // true. When both validate or neither does, the result is false, and this line
                    // logs nothing itself.
                    if ((mupXMLData && vendorInstallerData) || (!mupXMLData && !vendorInstallerData))
                    {
                        vendorInstaller = false;
                    }

                }
            }
            return vendorInstaller;
        }


        public Boolean ValidateVendorInstallerDetails()
        {
            Boolean vendorInstaller = true;
            // A missing section makes the result false without a log line, which lets
            // ValidateVendorExeDetails treat the MUP XML as the chosen source.
            if (confParser.configData.returnCodeDatas != null)
            {
                String valResult = vendorInstallerValidator.validateReturnCodes(confParser.configData.returnCodeDatas).Result;
                if (!String.IsNullOrEmpty(valResult))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in vendor return codes  : " + valResult, LogLevel.ERROR);
                    vendorInstaller = false;
                }
            }
            else
            {
                vendorInstaller = false;
            }

            // Checked even after a return-code failure, so both sections report their errors.
            if (confParser.configData.behaviorsData != null)
            {
                String valResult = vendorInstallerValidator.validateBehaviorsAndParameters(confParser.configData.behaviorsData).Result;
                if (!String.IsNullOrEmpty(valResult))
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Error in vendor installer behaviors data  : " + valResult, LogLevel.ERROR);
                    vendorInstaller = false;
                }
            }
            else
            {
                vendorInstaller = false;
            }


            return vendorInstaller;
        }

        public Boolean validateMUPSchema()
        {
            Boolean mupXML = true;
            // An empty path returns false with no log line, which marks the MUP XML source as not
            // chosen.
            if (!String.IsNullOrEmpty(confParser.configData.mupXMLPath))
            {
                // This call hands back the message string directly, with no .Result; null or empty
                // means the schema is accepted.
                String valResult = browseDriverPayloadModel.ValidateLegacyMUPSchema(confParser.configData.mupXMLPath);
                if (!String.IsNullOrEmpty(valResult)) 
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("MUP Schema Error : " + valResult, LogLevel.ERROR);
                    mupXML = false;
                }
            }
            else
            {
                mupXML = false;
            }
            return mupXML;
        }
        

        public Boolean validateAppxParameters()
        {
            Boolean appXData = true;
            // A null or empty list passes, so appx packages are optional.
            if (confParser.configData.appxDatas != null && confParser.configData.appxDatas.Count > 0)
            {
                foreach (AppxData appx in confParser.configData.appxDatas)
                {
                    // Lower-casing makes the check ignore case, so Pkg.ZIP passes. A null
                    // folderName or mainAppx throws here, and validateConfData catches that
                    // exception.
                    if (!appx.folderName.ToLower().EndsWith(".zip")) {
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("Mentioned appx folder name : " + appx.folderName + "should have a .zip extension", LogLevel.ERROR);
                        appXData = false;
                    }
                    if (!appx.mainAppx.ToLower().EndsWith(".appx"))
                    {
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("Mentioned main appx name : " + appx.mainAppx + "should have a .appx extension", LogLevel.ERROR);
                        appXData = false;
                    }
                }
            }

            return appXData;
        }
    }
}
