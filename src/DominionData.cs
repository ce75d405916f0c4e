/*
 * Checks installer config values and a MUP xml file, reporting problems as text, where an empty
 * result means the value passed. AdditionalDetailsValidator checks single additional-parameter
 * values. VendorInstallerValidator checks return codes and behaviors. BrowseDriverPayloadData
 * checks an xml file against a schema read from the assembly's resources. The Task-returning
 * checks have already finished when they return, since each wraps its result in Task.FromResult.
 * MyGlobals holds a staging folder path that callers share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using MupDataLibrary;

namespace DominionData
{
    /// <summary>
    /// The initializer runs when MyGlobals is first used. CreateDirectory leaves an existing WUZip1
    /// folder in place, so separate runs reuse the same folder.
    /// </summary>
    public static class MyGlobals
    {
        /// <summary>
        /// The staging folder into which the pre and post installers are copied. It starts as
        /// WUZip1 under the system temp folder, and a caller may point it elsewhere.
        /// </summary>
        public static DirectoryInfo WUZip1tempfolderinfo = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WUZip1"));
    }

    /// <summary>
    /// Each check returns an empty text when the value passes, otherwise the problems it found.
    /// </summary>
    public class AdditionalDetailsValidator
    {
        /// <summary>
        /// Only ASCII digits pass: "12345" passes, while "12a45" and an empty ID each get a
        /// message.
        /// </summary>
        public Task<String> validateComponentID(String componentID)
        {
            if (String.IsNullOrEmpty(componentID))
            {
                return Task.FromResult("The component ID is required.");
            }
            if (!Regex.IsMatch(componentID, "^[0-9]+$"))
            {
                return Task.FromResult("The component ID " + componentID + " must contain digits only.");
            }
            return Task.FromResult("");
        }

        /// <summary>
        /// For example "1.0.2" passes, while "1" has one number and "1.2.3.4.5" has five, so both
        /// fail.
        /// </summary>
        public Task<String> validatePackageVersion(String packageVersion)
        {
            if (String.IsNullOrEmpty(packageVersion))
            {
                return Task.FromResult("The package version is required.");
            }
            // Two to four whole numbers separated by dots, such as 1.2.3.
            if (!Regex.IsMatch(packageVersion, "^[0-9]+(\\.[0-9]+){1,3}$"))
            {
                return Task.FromResult("The package version " + packageVersion + " must be two to four numbers separated by dots.");
            }
            return Task.FromResult("");
        }

        /// <summary>
        /// Names are split on commas but not trimmed, and a blank part fails, so "DeviceA,,DeviceB"
        /// and a trailing comma as in "DeviceA," are both reported.
        /// </summary>
        public Task<String> validateAppliesTo(String supportedDeviceNames)
        {
            if (String.IsNullOrEmpty(supportedDeviceNames))
            {
                return Task.FromResult("The supported device names are required.");
            }
            if (supportedDeviceNames.Split(',').Any(name => String.IsNullOrWhiteSpace(name)))
            {
                return Task.FromResult("The supported device names " + supportedDeviceNames + " contain an empty name.");
            }
            return Task.FromResult("");
        }

        public Task<String> validateDriverName(String driverName)
        {
            return Task.FromResult(String.IsNullOrEmpty(driverName) ? "The driver name is required." : "");
        }

        public Task<String> validateSubsytemValue(String subSystem)
        {
            return Task.FromResult(String.IsNullOrEmpty(subSystem) ? "The subsystem is required." : "");
        }

        /// <summary>
        /// An absent delay passes. A given delay must parse as an int of 0 or more, so "-1" fails,
        /// and so do "abc" and values beyond int range, which TryParse rejects.
        /// </summary>
        public Task<String> validateStagingDelay(String stagingDelay)
        {
            int delay;
            if (!String.IsNullOrEmpty(stagingDelay) && (!int.TryParse(stagingDelay, out delay) || delay < 0))
            {
                return Task.FromResult("The staging delay " + stagingDelay + " must be a whole number of 0 or more.");
            }
            return Task.FromResult("");
        }

        /// <summary>
        /// Both checks run, so one call may report a missing file and an odd quote count together,
        /// joined by a space.
        /// </summary>
        public Task<String> validatePrePostInstallerCmd(String kind, String exePath, String cmdParam)
        {
            List<String> problems = new List<String>();
            if (!File.Exists(exePath))
            {
                problems.Add("The " + kind + " installer " + exePath + " does not exist.");
            }
            // Only the count of double quotes matters: /v"/qn" has two and passes, while /v"/qn
            // has one and is reported.
            if (!String.IsNullOrEmpty(cmdParam) && cmdParam.Count(c => c == '"') % 2 != 0)
            {
                problems.Add("The " + kind + " installer command line " + cmdParam + " has an unclosed double quote.");
            }
            return Task.FromResult(String.Join(" ", problems));
        }
    }

    public class VendorInstallerValidator
    {
        public Task<String> validateReturnCodes(ObservableCollection<ReturnCodeData> returnCodes)
        {
            List<String> problems = new List<String>();
            // Case is ignored, so a code named success also counts.
            if (!returnCodes.Any(code => String.Compare(code.returnCodeNameData, "SUCCESS", true) == 0))
            {
                problems.Add("The SUCCESS return code is required.");
            }
            // Each value used by more than one name gives one message, so SUCCESS=0 and ERROR=0
            // give "The value 0 is given to SUCCESS, ERROR."
            foreach (IGrouping<int, ReturnCodeData> sameValue in returnCodes.GroupBy(code => code.returnCodeValueData).Where(codes => codes.Count() > 1))
            {
                problems.Add("The value " + sameValue.Key + " is given to " + String.Join(", ", sameValue.Select(code => code.returnCodeNameData)) + ".");
            }
            return Task.FromResult(String.Join(" ", problems));
        }

        /// <summary>
        /// For one element the two checks exclude each other, since one needs an empty value and
        /// the other a non-empty value, so each element adds at most one problem.
        /// </summary>
        public Task<String> validateBehaviorsAndParameters(ObservableCollection<BehavioursData> behaviors)
        {
            List<String> problems = new List<String>();
            foreach (BehavioursData behavior in behaviors)
            {
                foreach (VendorDataElementsAttributes element in behavior.vendorDataElements)
                {
                    if (element.requiresvalue && String.IsNullOrEmpty(element.value))
                    {
                        problems.Add("An element of the " + behavior.behaviorNameData + " behavior requires a value but has none.");
                    }
                    if (!String.IsNullOrEmpty(element.value) && String.IsNullOrEmpty(element.switchAttribute))
                    {
                        problems.Add("The value " + element.value + " in the " + behavior.behaviorNameData + " behavior has no switch.");
                    }
                }
            }
            return Task.FromResult(String.Join(" ", problems));
        }
    }

    public class BrowseDriverPayloadData
    {
        /// <summary>
        /// Returns an empty text when the XML file at path is valid against the legacy MUP schema
        /// that is embedded in this assembly, otherwise the problems found.
        /// </summary>
        public String ValidateLegacyMUPSchema(String path)
        {
            // This is checked first because XmlReader.Create throws for a missing file, and the
            // catch below only handles XmlException.
            if (!File.Exists(path))
            {
                return "The MUP xml file " + path + " does not exist.";
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            // A null target namespace takes the schema's own. The schema is read when it is added,
            // so the stream may close afterwards.
            using (Stream schema = typeof(BrowseDriverPayloadData).Assembly.GetManifestResourceStream("LegacyMUPSchema.xsd"))
            {
                settings.Schemas.Add(null, XmlReader.Create(schema));
            }

            StringBuilder problems = new StringBuilder();
            // With this handler set, schema errors are collected with their line numbers and
            // reading continues instead of throwing.
            settings.ValidationEventHandler += (sender, e) => problems.AppendLine("Line " + e.Exception.LineNumber + ": " + e.Message);
            try
            {
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    // Reading every node is what drives validation.
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException e)
            {
                problems.AppendLine("The MUP xml file is not well formed: " + e.Message);
            }
            // AppendLine ends every problem, so the text is empty only when no problem was found.
            return problems.ToString();
        }
    }
}
