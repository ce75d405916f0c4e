/*
 * Reads an INF-style configuration file through the Windows SetupAPI and turns its sections into a
 * ConfigData object holding installer paths, parameters, return codes, command-line behaviors and
 * appx entries. ParseAndCollectData opens the file, lists every section, checks every key against
 * a fixed list, and then hands each section name to a Get method that fills its part of
 * configData. The Get methods and their helpers share the open configHandle and one INFCONTEXT
 * cursor held in fields. They therefore read the file only while ParseAndCollectData has it open,
 * and each call moves that cursor. A Get method that fails logs the error and sets isError instead
 * of throwing, and ParseAndCollectData turns that flag into its false result.
 */
using Torritix.MupTools.Logging;
using MupDataLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text;

namespace ConfigParserAndValidator
{
    /// <summary>
    /// Values from the additional_parameters section, each kept as the raw line text. None is
    /// converted, so stagingDelay, for example, stays a string and is null when its key is absent.
    /// </summary>
    public class AdditionalParameters
    {
        public string componentID;
        public string packageVersion;
        public string subSystem;
        public string stagingDelay;
        public string supportedDeviceNames;
        public string driverName;
    }

    /// <summary>
    /// Holds one appx_details_N section: its mainappx and foldername values, each null if the key
    /// is missing.
    /// </summary>
    public class AppxData
    {
        public string mainAppx;
        public string folderName;
    }

    /// <summary>
    /// Path and command-line parameters of an executable, read from pre_installer_details or
    /// post_installer_details.
    /// </summary>
    public class PrePostInstaller
    {
        public string exePath;
        public string CmdParam;
    }

    /// <summary>
    /// Result of a parse. The constructor creates additionalParameters; every other member stays
    /// null or false until its section is read, so a consumer must expect null collections for
    /// sections the file does not contain.
    /// </summary>
    public class ConfigData
    {
        public AdditionalParameters additionalParameters;
        public ObservableCollection<ReturnCodeData> returnCodeDatas;
        public ObservableCollection<BehavioursData> behaviorsData;
        public List<AppxData> appxDatas;
        public PrePostInstaller preInstaller;
        public PrePostInstaller postInstaller;
        public string mupXMLPath;
        public ExecutableData vendorExeData;
        public bool staticWithinArchive;
        public bool isInstallAppUsingTorritixInstallerSelected;

        /// <summary>
        /// Created here so GetAdditionalParametersData can assign its fields without a null check.
        /// </summary>
        public ConfigData()
        {
            this.additionalParameters = new AdditionalParameters();
        }
    }

    public class ConfigParser
    {
        /// <summary>
        /// Every section name in file order. ParseAndCollectData fills it and also uses it to check
        /// that the appx_details_N sections exist.
        /// </summary>
        public List<String> allConfSections;
        /// <summary>
        /// Cursor shared by FetchSectionData, FetchSectionKeys and GetVendorBehaviorData. Each
        /// positions it with SetupFindFirstLine before reading, so the loops that step through a
        /// section depend on no other read moving it between steps.
        /// </summary>
        SetUpApiFunctions.INFCONTEXT Context;
        String configFilePath;
        /// <summary>
        /// Opened by ParseAndCollectData and closed in its finally block, so it is usable only
        /// while that method runs.
        /// </summary>
        IntPtr configHandle;
        public ConfigData configData;
        /// <summary>
        /// Records, within one behavior section, whether the last marker line was containervalue.
        /// It is reset at the start of each GetVendorBehaviorData call.
        /// </summary>
        bool isContainer;
        /// <summary>
        /// Set by any reader that catches an exception or finds invalid content.
        /// ParseAndCollectData clears it first and returns false if it is set at the end.
        /// </summary>
        bool isError;

        /// <summary>
        /// Only stores the path; nothing is read until ParseAndCollectData. configData is created
        /// once here and is not recreated by ParseAndCollectData, so parsing twice with the same
        /// instance appends to its lists.
        /// </summary>
        public ConfigParser(String configFilePath)
        {
            this.configFilePath = configFilePath;
            this.configData = new ConfigData();
        }

        /// <summary>
        /// Returns true only when the file opens, every key is known, every non-appx section name
        /// is supported, the appx sections are numbered 1..N without gaps, and no reader set
        /// isError. Every failure is logged and reported as false rather than thrown.
        /// </summary>
        public bool ParseAndCollectData()
        {
            try
            {
                // Clears per-run state, so isError, the section list and the cursor reflect only
                // this parse.
                isError = false;
                allConfSections = new List<String>();
                Context = new SetUpApiFunctions.INFCONTEXT();

                int appxDetailsCount = 0;

                uint iErrorLine = 0;
                // Opens the file accepting both old NT and Windows 4 INF styles. The handle stays
                // open until the finally block below.
                configHandle = SetUpApiFunctions.SetupOpenInfFile(configFilePath, null, Constants.INF_STYLE_OLDNT | Constants.INF_STYLE_WIN4, out iErrorLine);

                if (configHandle.ToInt64() != Constants.INVALID_HANDLE_VALUE)
                {

                    int sectionIndex = 0;
                    int requiredSize = 0;

                    // This first call passes no buffer and only asks for the length of the section
                    // name at sectionIndex, so the builder can be sized to fit before the real
                    // read.
                    SetUpApiFunctions.SetupEnumInfSections(configHandle, sectionIndex, null, 0, out requiredSize);
                    StringBuilder sectionNameBuilder = new StringBuilder(requiredSize);

                    List<String> allConfSectionKeys = new List<string>();

                    // Enumeration stops when SetupEnumInfSections fails for an index past the last
                    // section. For each section the loop gathers its keys, counts it if it is an
                    // appx section, records its name, and repeats the size query for the next
                    // index.
                    while (SetUpApiFunctions.SetupEnumInfSections(configHandle, sectionIndex, sectionNameBuilder, sectionNameBuilder.Capacity, out requiredSize))
                    {
                        //Collecting all the conf file section keys
                        if (FetchSectionKeys(sectionNameBuilder.ToString()) != null)
                        {
                            allConfSectionKeys.AddRange(FetchSectionKeys(sectionNameBuilder.ToString()));
                        }

                        // The prefix match ignores case. The section switch below skips only names
                        // containing lower-case appx_details, so an upper-case variant is counted
                        // here but then rejected as unsupported.
                        if (sectionNameBuilder.ToString().StartsWith("appx_details", StringComparison.OrdinalIgnoreCase))
                        {
                            appxDetailsCount++;
                        }
                        allConfSections.Add(sectionNameBuilder.ToString());
                        sectionIndex++;
                        requiredSize = 0;
                        SetUpApiFunctions.SetupEnumInfSections(configHandle, sectionIndex, null, 0, out requiredSize);
                        sectionNameBuilder = new StringBuilder(requiredSize);
                    }

                    

                    // Keys from all sections are checked as one pool before any value is read. A
                    // single unknown key anywhere fails the whole parse, while a known key placed
                    // in the wrong section passes here.
                    if (ValidateKeys(allConfSectionKeys) == false)
                    {
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("Found invalid key values in the config file. Please make sure that all the keys are spelled properly. ", LogLevel.Normal, LogCategory.Error);
                        return false;
                    }


                    foreach (String conSection in allConfSections)
                    {
                        // Any name containing appx_details is left to the numbered loop below. The
                        // switch matches ordinally, so every other section name must be written
                        // exactly in lower case; any other spelling, or an unknown section, ends
                        // the parse with false.
                        if (!conSection.Contains("appx_details"))
                        {

                            switch (conSection)
                            {
                                case "additional_parameters":
                                    GetAdditionalParametersData();
                                    break;
                                case "mup_xml":
                                    GetMupXmlData();
                                    break;
                                case "pre_installer_details":
                                    GetPre_PostInstallerData("pre_installer_details");
                                    break;
                                case "post_installer_details":
                                    GetPre_PostInstallerData("post_installer_details");
                                    break;
                                case "vendor_installer_details":
                                    GetVendorInstallerData();
                                    break;
                                case "error_codes":
                                    GetErrorCodes();
                                    break;
                                case "attended":
                                    GetVendorBehaviorData("attended");
                                    break;
                                case "unattended":
                                    GetVendorBehaviorData("unattended");
                                    break;
                                case "extractdrivers":
                                    GetVendorBehaviorData("extractdrivers");
                                    break;
                                case "freshinstall":
                                    GetVendorBehaviorData("freshinstall");
                                    break;
                                case "applicationonly":
                                    GetVendorBehaviorData("applicationonly");
                                    break;
                                case "driveronly":
                                    GetVendorBehaviorData("driveronly");
                                    break;
                                case "force":
                                    GetVendorBehaviorData("force");
                                    break;
                                case "logfile":
                                    GetVendorBehaviorData("logfile");
                                    break;
                                case "appx_config":
                                    // Convert.ToBoolean gives false when the key is absent (null)
                                    // and throws for any text other than true or false in any
                                    // case. That exception reaches the outer catch and ends the
                                    // parse.
                                    configData.isInstallAppUsingTorritixInstallerSelected = Convert.ToBoolean(FetchSectionData("appx_config", "installusingdellinstaller"));
                                    break;
                                default:
                                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Found an unsupported section:  " + conSection.ToUpper(), LogLevel.Normal, LogCategory.Error);
                                    return false;
                            }
                        }
                    }

                    // Sections must be named appx_details_1 up to appx_details_N, where N is the
                    // count above. For example, sections appx_details_1 and appx_details_3 give a
                    // count of 2, the check for appx_details_2 fails, and the parse returns false.
                    for (int i = 1; i <= appxDetailsCount; i++)
                    {
                        string sectionName = "appx_details_" + i;
                        if (allConfSections.Contains(sectionName))
                        {
                            GetAppxData(sectionName);
                        }
                        else
                        {
                            LogToConfiguredMethods.Instance.WriteDominionLogCLI("Found an invalid APPX DETAILS section: " + sectionName + " Please make sure that the sections are numbered properly.", LogLevel.Normal, LogCategory.Error);
                            return false;
                        }
                    }
                    // Readers swallow their own exceptions and only set isError, so this is where
                    // those failures become a false result.
                    if (isError == true)
                    {
                        return false;
                    }

                    return true;
                }
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Failed to open INF file.", LogLevel.Normal, LogCategory.Error);
                return false;
            }
            catch (System.Exception e)
            {
                // Exceptions that no reader catches land here, such as a bad boolean in
                // appx_config.
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while opening MupConfig file or reading section names: " + e.Message, LogLevel.Normal, LogCategory.Error);
                return false;
            }
            finally
            {
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Closing MupConfig file.", LogLevel.Normal, LogCategory.Information);
                // Runs on every exit path, including the early returns above, and the handle is
                // not reopened, so the Get methods read the file only while this method runs.
                SetUpApiFunctions.SetupCloseInfFile(configHandle);
            }
        }

        /// <summary>
        /// A missing key leaves its field null. An exception sets isError and keeps whatever fields
        /// were already assigned.
        /// </summary>
        public void GetAdditionalParametersData()
        {
            try
            {
                this.configData.additionalParameters.componentID = FetchSectionData("additional_parameters", "componentid");
                this.configData.additionalParameters.packageVersion = FetchSectionData("additional_parameters", "packageversion");
                this.configData.additionalParameters.subSystem = FetchSectionData("additional_parameters", "subsystem");
                this.configData.additionalParameters.stagingDelay = FetchSectionData("additional_parameters", "stagingdelay");
                this.configData.additionalParameters.supportedDeviceNames = FetchSectionData("additional_parameters", "supporteddevicenames");
                this.configData.additionalParameters.driverName = FetchSectionData("additional_parameters", "drivername");
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the Additional Parameters section: " + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        public void GetVendorInstallerData()
        {
            try
            {
                // A new ExecutableData replaces any earlier one, so only the last read of this
                // section is kept.
                this.configData.vendorExeData = new ExecutableData();
                this.configData.vendorExeData.exepath = FetchSectionData("vendor_installer_details", "exepath");
                this.configData.vendorExeData.executableArchitecture = FetchSectionData("vendor_installer_details", "exearchitecture");
                // A missing timeout key gives null, which Convert.ToInt32 turns into 0.
                // Non-numeric text throws, sets isError and leaves the later fields unset.
                this.configData.vendorExeData.timeout = Convert.ToInt32(FetchSectionData("vendor_installer_details", "timeout"));
                this.configData.vendorExeData.commandLineParameter = FetchSectionData("vendor_installer_details", "cmdparam");
                this.configData.staticWithinArchive = Convert.ToBoolean(FetchSectionData("vendor_installer_details", "staticwithinarchive"));

                if(!string.IsNullOrEmpty(this.configData.vendorExeData.exepath))
                {
                    // The executable name is the text after the last backslash. For example,
                    // bin\tools\setup.exe gives setup.exe, and a path with no backslash is used
                    // whole.
                    string[] splitString = this.configData.vendorExeData.exepath.Split('\\');
                    this.configData.vendorExeData.executableName = splitString[splitString.Length - 1];
                }
                
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the vendor installer details section: " + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        public void GetPre_PostInstallerData(String section)
        {
            try
            {
                // The comparison ignores case. Any section name other than pre_installer_details
                // fills postInstaller.
                if (string.Compare(section, "pre_installer_details", true) == 0)
                {
                    this.configData.preInstaller = new PrePostInstaller();
                    this.configData.preInstaller.CmdParam = FetchSectionData(section, "cmdparam");
                    this.configData.preInstaller.exePath = FetchSectionData(section, "exepath");
                }
                else
                {
                    this.configData.postInstaller = new PrePostInstaller();
                    this.configData.postInstaller.CmdParam = FetchSectionData("post_installer_details", "cmdparam");
                    this.configData.postInstaller.exePath = FetchSectionData("post_installer_details", "exepath");
                }
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the " + section + " section." + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        public void GetMupXmlData()
        {
            try
            {
                // Left null when the mup_xml section has no mupxmlpath key; the value is not
                // checked here.
                this.configData.mupXMLPath = FetchSectionData("mup_xml", "mupxmlpath");
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the mup xml section." + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        public void GetErrorCodes()
        {
            try
            {
                // Each call builds a new list, replacing any earlier one.
                this.configData.returnCodeDatas = new ObservableCollection<ReturnCodeData>();

                // Only the names of the Constants.vendorReturnCodes enum are looked up, in the
                // enum's order. Names absent from the section are skipped, so the list holds just
                // the codes the file defines. A value that is not an integer throws, sets isError
                // and keeps the entries added before it.
                foreach (var name in Enum.GetNames(typeof(Constants.vendorReturnCodes)))
                {
                    String returnCodeValue = FetchSectionData("error_codes", name);
                    if (returnCodeValue != null)
                    {
                        this.configData.returnCodeDatas.Add(new ReturnCodeData() { returnCodeNameData = name, returnCodeValueData = Convert.ToInt32(returnCodeValue) });
                    }
                }
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the Vendor retun codes section." + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        /// <summary>
        /// Builds one BehavioursData from a behavior section as a list of elements. Each element is
        /// opened by an optionvalue or containervalue marker line and filled by the attribute lines
        /// that follow it. The behavior is added to configData.behaviorsData only when the section
        /// is read to its end; an empty section yields a single default Option element instead.
        /// </summary>
        public void GetVendorBehaviorData(String behavior)
        {
            try
            {
                BehavioursData behaviorData;
                VendorDataElementsAttributes vendorDataElements = null;

                // Created on first use, so each behavior section that is read appends to the same
                // collection.
                if (this.configData.behaviorsData == null)
                {
                    this.configData.behaviorsData = new ObservableCollection<BehavioursData>();
                }
                behaviorData = new BehavioursData();

                behaviorData.behaviorNameData = behavior;
                behaviorData.vendorDataElements = new ObservableCollection<VendorDataElementsAttributes>();
                isContainer = false;

                // A null key positions the cursor on the section's first line. The call fails when
                // the section has no lines, which leads to the default element below.
                if (SetUpApiFunctions.SetupFindFirstLine(configHandle, behavior, null, ref Context))
                {

                    int requiredSize = 0;
                    StringBuilder keyBuilder;
                    StringBuilder valueBuilder;

                    SetUpApiFunctions.SetupGetStringField(ref Context, 0, null, 0, out requiredSize);
                    // A zero size for the first key returns without adding the behavior and
                    // without setting isError.
                    if (requiredSize == 0)
                    {
                        return;
                    }

                    keyBuilder = new StringBuilder(requiredSize);
                    SetUpApiFunctions.SetupGetStringField(ref Context, 0, keyBuilder, requiredSize, out requiredSize);

                    // The first line must be a marker. It opens the first element, tagged
                    // Container/Y for containervalue and Option/N for optionvalue.
                    if (string.Compare(keyBuilder.ToString(), "containervalue", true) == 0 || string.Compare(keyBuilder.ToString(), "optionvalue", true) == 0)
                    {
                        vendorDataElements = new VendorDataElementsAttributes();
                        if (string.Compare(keyBuilder.ToString(), "containervalue", true) == 0)
                        {
                            isContainer = true;
                            behaviorData.cmdWithContainer = true;

                            vendorDataElements.key = "Container";
                            vendorDataElements.containerSupport = "Y";
                        }
                        else
                        {
                            isContainer = false;
                            behaviorData.cmdWithContainer = false;

                            vendorDataElements.key = "Option";
                            vendorDataElements.containerSupport = "N";
                        }

                        // SetupFindNextLine writes the next line's position back into the same
                        // shared cursor, and it fails after the section's last line, which ends
                        // the loop.
                        while (SetUpApiFunctions.SetupFindNextLine(ref Context, out Context))
                        {
                            SetUpApiFunctions.SetupGetStringField(ref Context, 0, null, 0, out requiredSize);
                            // A line with an empty key ends the read early, and the behavior is
                            // not added.
                            if (requiredSize == 0)
                            {
                                return;
                            }

                            keyBuilder = new StringBuilder(requiredSize);
                            SetUpApiFunctions.SetupGetStringField(ref Context, 0, keyBuilder, requiredSize, out requiredSize);

                            // Both markers are matched regardless of case.
                            if ((string.Compare(keyBuilder.ToString(), "containervalue", true) == 0)||(string.Compare(keyBuilder.ToString(), "optionvalue", true) == 0))
                            {
                                // A marker closes the current element and starts a new one; the
                                // marker's own value field is never read.
                                if (vendorDataElements != null)
                                {
                                    behaviorData.vendorDataElements.Add(vendorDataElements);
                                }

                                vendorDataElements = new VendorDataElementsAttributes();
                                if (string.Compare(keyBuilder.ToString(), "containervalue", true) == 0)
                                {
                                    // Two containervalue markers in a row are rejected by setting
                                    // isError, but reading continues and this element is still
                                    // tagged Container.
                                    if (isContainer == true)
                                    {
                                        isContainer = false;
                                        isError = true;
                                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("The containervalue must follow the optionvalue in " + behavior.ToUpper() + " section", LogLevel.Normal, LogCategory.Error);
                                    }
                                    else
                                    {
                                        isContainer = true;
                                        behaviorData.cmdWithContainer = true;
                                    }

                                    vendorDataElements.key = "Container";
                                    vendorDataElements.containerSupport = "Y";
                                }
                                else
                                {
                                    // An optionvalue that directly follows a containervalue is
                                    // tagged Container/Y and clears cmdWithContainer. For example,
                                    // the lines optionvalue, switch=/s, containervalue, switch=/d,
                                    // optionvalue, value=x give elements Option(/s), Container(/d)
                                    // and Container(value x), and cmdWithContainer ends false.
                                    if (isContainer == true)
                                    {
                                        vendorDataElements.key = "Container";
                                        vendorDataElements.containerSupport = "Y";
                                        behaviorData.cmdWithContainer = false;
                                    }
                                    else
                                    {
                                        vendorDataElements.key = "Option";
                                        vendorDataElements.containerSupport = "N";
                                    }

                                    isContainer = false;
                                }

                                continue;
                            }

                            // A non-marker line needs a value in field 1; an empty one ends the
                            // read without adding the behavior.
                            SetUpApiFunctions.SetupGetStringField(ref Context, 1, null, 0, out requiredSize);
                            if (requiredSize == 0)
                            {
                                return;
                            }
                            valueBuilder = new StringBuilder(requiredSize);
                            SetUpApiFunctions.SetupGetStringField(ref Context, 1, valueBuilder, requiredSize, out requiredSize);

                            // Attribute names match in any case and set a field on the element
                            // opened by the latest marker. An unknown attribute sets isError and
                            // drops the behavior.
                            switch (keyBuilder.ToString().ToLower())
                            {
                                case "switch":
                                    vendorDataElements.switchAttribute = valueBuilder.ToString();
                                    break;
                                case "requiresvalue":
                                    // Any text other than true or false throws, and the catch
                                    // below turns that into isError.
                                    vendorDataElements.requiresvalue = Convert.ToBoolean(valueBuilder.ToString());
                                    break;
                                case "value":
                                    vendorDataElements.value = valueBuilder.ToString();
                                    break;
                                case "enclose":
                                    // HTML entities are decoded, so an enclose value written as
                                    // &quot; becomes a literal quote character.
                                    vendorDataElements.enclose = WebUtility.HtmlDecode(valueBuilder.ToString());
                                    break;
                                case "valuedelimiter":
                                    vendorDataElements.valuedelimiter = valueBuilder.ToString();
                                    break;
                                default:
                                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("Found an invalid attribute in the " + behavior.ToUpper() + " section of the mup config file", LogLevel.Normal, LogCategory.Error);
                                    isError = true;
                                    return;
                            }
                        }

                        // The last element has no later marker to close it, so it is added here.
                        behaviorData.vendorDataElements.Add(vendorDataElements);

                    }
                    else
                    {
                        // A section whose first line is not a marker is rejected and not added.
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("The " + behavior.ToUpper() + "section must start by specifying optionvalue or containervalue", LogLevel.Normal, LogCategory.Error);
                        isError = true;
                        return;
                    }



                    this.configData.behaviorsData.Add(behaviorData);
                }
                else
                {
                    // A behavior section with no lines still gets an entry, with one Option/N
                    // element and no attributes, and is logged only as information.
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("The " + behavior.ToUpper() + " section does not contain any data.", LogLevel.Normal, LogCategory.Information);
                    vendorDataElements = new VendorDataElementsAttributes();
                    vendorDataElements.key = "Option";
                    vendorDataElements.containerSupport = "N";
                    behaviorData.vendorDataElements.Add(vendorDataElements);
                    this.configData.behaviorsData.Add(behaviorData);
                }
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the" + behavior + " behavior data in " + behavior.ToUpper() + " section" + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        /// <summary>
        /// ParseAndCollectData calls this in numeric order, so appxDatas lists appx_details_1
        /// first. The list is created on first use and each call appends one entry.
        /// </summary>
        public void GetAppxData(String sectionName)
        {
            try
            {
                AppxData appxData;

                if (this.configData.appxDatas == null)
                {
                    this.configData.appxDatas = new List<AppxData>();
                }

                appxData = new AppxData();
                appxData.mainAppx = FetchSectionData(sectionName, "mainappx");
                appxData.folderName = FetchSectionData(sectionName, "foldername");

                this.configData.appxDatas.Add(appxData);
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while getting the data from the Appx Details section." + e.Message, LogLevel.Normal, LogCategory.Error);
            }
        }

        /// <summary>
        /// Finds the first line in the section whose key matches and returns that line's text. It
        /// returns null when the section or key is absent or the text has zero length. The first
        /// SetupGetLineText call only measures, and the second fills a builder of that size.
        /// Because it moves the shared cursor, it must not be called inside the loops that step
        /// through a section.
        /// </summary>
        public string FetchSectionData(String section, String key)
        {
            Int32 requiredSize = 0;
            try
            {

                if (SetUpApiFunctions.SetupFindFirstLine(configHandle, section, key, ref Context))
                {
                    if (SetUpApiFunctions.SetupGetLineText(ref Context, IntPtr.Zero, null, null, null, 0, ref requiredSize) == false)
                    {
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("ERROR Mup xml path is not provided", LogLevel.Normal, LogCategory.Error);
                    }
                    if (requiredSize == 0)
                    {
                        return null;
                    }
                    StringBuilder lineText = new StringBuilder(requiredSize);
                    SetUpApiFunctions.SetupGetLineText(ref Context, IntPtr.Zero, null, null, lineText, requiredSize, ref requiredSize);
                    return lineText.ToString();
                }
                return null;
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception in fetching " + key + " in " + section + " section.\n " + e.Message, LogLevel.Normal, LogCategory.Error);
                return null;
            }
        }

        /// <summary>
        /// Checks each key, ignoring case, against one flat list that covers every section,
        /// including the return-code names read by GetErrorCodes. It logs every unknown key rather
        /// than stopping at the first one. It returns false for a null list or any unknown key; an
        /// empty list is valid.
        /// </summary>
        private bool ValidateKeys(List<string> keys)
        {
            if (keys == null)
            {
                return false;
            }

            bool isValid = true;
            foreach (string key in keys)
            {
                // Lower-casing is what lets keys such as ComponentID pass.
                switch (key.ToLower())
                {
                    case "componentid":
                    case "packageversion":
                    case "subsystem":
                    case "stagingdelay":
                    case "supporteddevicenames":
                    case "drivername":
                    case "mupxmlpath":
                    case "exepath":
                    case "cmdparam":
                    case "exearchitecture":
                    case "timeout":
                    case "staticwithinarchive":
                    case "mainappx":
                    case "foldername":
                    case "installusingdellinstaller":
                    case "optionvalue":
                    case "switch":
                    case "requiresvalue":
                    case "value":
                    case "containervalue":
                    case "valuedelimiter":
                    case "enclose":
                    case "success":
                    case "error":
                    case "reboot_required":
                    case "dep_soft_error":
                    case "error_install_platform_unsupported":
                    case "dep_hard_error":
                    case "rebooting_system":
                    case "unknown_option":
                    case "reboot_update_pending":
                    case "no_downgrade":
                    case "password_required":
                        break;
                    default:
                        LogToConfiguredMethods.Instance.WriteDominionLogCLI("Found an invalid key in the config file: " + key, LogLevel.Normal, LogCategory.Error);
                        isValid = false;
                        break;
                }

            }

            return isValid;
        }

        /// <summary>
        /// Returns field 0, the key, of every line in the section, in file order. It returns null
        /// when the section has no lines, when the first key is empty, or on an exception, which
        /// also sets isError. A later empty key stops the scan and returns the keys gathered so
        /// far.
        /// </summary>
        private List<string> FetchSectionKeys(String confSection)
        {
            List<string> collectedKeys = null;
            try
            {
                if (SetUpApiFunctions.SetupFindFirstLine(configHandle, confSection, null, ref Context))
                {
                    int size = 0;
                    StringBuilder strBuilder;

                    SetUpApiFunctions.SetupGetStringField(ref Context, 0, null, 0, out size);
                    if (size == 0)
                    {
                        return collectedKeys;
                    }

                    collectedKeys = new List<string>();
                    strBuilder = new StringBuilder(size);

                    SetUpApiFunctions.SetupGetStringField(ref Context, 0, strBuilder, size, out size);
                    collectedKeys.Add(strBuilder.ToString());

                    // Steps the shared cursor line by line, the same way GetVendorBehaviorData
                    // does.
                    while (SetUpApiFunctions.SetupFindNextLine(ref Context, out Context))
                    {
                        SetUpApiFunctions.SetupGetStringField(ref Context, 0, null, 0, out size);
                        if (size == 0)
                        {
                            return collectedKeys;
                        }

                        strBuilder = new StringBuilder(size);
                        SetUpApiFunctions.SetupGetStringField(ref Context, 0, strBuilder, size, out size);
                        collectedKeys.Add(strBuilder.ToString());
                    }
                }
                else
                {
                    LogToConfiguredMethods.Instance.WriteDominionLogCLI("The " + confSection + " section does not contain any data.", LogLevel.Normal, LogCategory.Information);

                }
                return collectedKeys;
            }
            catch (System.Exception e)
            {
                isError = true;
                LogToConfiguredMethods.Instance.WriteDominionLogCLI("Exception while fetching keys of " + confSection + "config section." + e.Message, LogLevel.Normal, LogCategory.Error);
                return null;
            }
        }
    }
}
