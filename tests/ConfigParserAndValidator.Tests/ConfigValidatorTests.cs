/*
 * Tests single ConfigValidator checks without parsing. Each test builds a ConfigParser for a path
 * it never reads, fills configData by hand, and asserts the boolean that one check returns. Files
 * the checks need, such as installers and xml, are written to fresh temp folders by TestFiles.
 * Paths that must be missing use new GUID names that are never written.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DominionData;
using MupDataLibrary;
using Xunit;

namespace ConfigParserAndValidator.Tests
{
    public class ConfigValidatorTests
    {
        [Theory]
        [InlineData("12345", "1.0.2", "DeviceA,DeviceB", "Driver", "Audio", "0", true)]
        [InlineData("12345", "1.0.2", "DeviceA,DeviceB", "Driver", "Audio", null, true)]     // staging delay may be empty
        [InlineData(null, "1.0.2", "DeviceA,DeviceB", "Driver", "Audio", "0", false)]        // component ID required
        [InlineData("12a45", "1.0.2", "DeviceA,DeviceB", "Driver", "Audio", "0", false)]     // component ID digits only
        [InlineData("12345", "1", "DeviceA,DeviceB", "Driver", "Audio", "0", false)]         // version of one number
        [InlineData("12345", "1.0.2", "DeviceA,,DeviceB", "Driver", "Audio", "0", false)]    // empty device name
        [InlineData("12345", "1.0.2", "DeviceA,DeviceB", null, "Audio", "0", false)]         // driver name required
        [InlineData("12345", "1.0.2", "DeviceA,DeviceB", "Driver", null, "0", false)]        // subsystem required
        [InlineData("12345", "1.0.2", "DeviceA,DeviceB", "Driver", "Audio", "-1", false)]    // negative staging delay
        public void ValidateAdditionalParametersChecksEachField(String componentID, String packageVersion, String supportedDeviceNames, String driverName, String subSystem, String stagingDelay, Boolean expected)
        {
            // ParseAndCollectData is never called, so unused.inf is never opened. The test relies
            // on configData existing right after construction.
            ConfigParser parser = new ConfigParser("unused.inf");
            parser.configData.additionalParameters = new AdditionalParameters { componentID = componentID, packageVersion = packageVersion, supportedDeviceNames = supportedDeviceNames, driverName = driverName, subSystem = subSystem, stagingDelay = stagingDelay };

            // Expected is true only when every field passes, as in the first two rows.
            Assert.Equal(expected, new ConfigValidator(parser).ValidateAdditionalParameters());
        }

        [Theory]
        [InlineData("SUCCESS=0,ERROR=1", "/log", "install.log", true, true)]
        [InlineData("ERROR=1", "/s", null, false, false)]                   // no SUCCESS code
        [InlineData("SUCCESS=0,ERROR=0", "/s", null, false, false)]         // one value under two names
        [InlineData("SUCCESS=0", "/log", null, true, false)]                // required value missing
        [InlineData("SUCCESS=0", null, "install.log", false, false)]        // value without a switch
        public void ValidateVendorInstallerDetailsChecksReturnCodesAndBehaviors(String codes, String switchAttribute, String value, Boolean requiresvalue, Boolean expected)
        {
            ConfigParser parser = new ConfigParser("unused.inf");
            // Turns text like SUCCESS=0,ERROR=1 into ReturnCodeData entries by splitting on
            // commas, then on =, and parsing each value as an int.
            parser.configData.returnCodeDatas = new ObservableCollection<ReturnCodeData>(codes.Split(',').Select(code => new ReturnCodeData { returnCodeNameData = code.Split('=')[0], returnCodeValueData = int.Parse(code.Split('=')[1]) }));
            VendorDataElementsAttributes element = new VendorDataElementsAttributes { key = "Option", switchAttribute = switchAttribute, value = value, requiresvalue = requiresvalue };
            // Builds one unattended behavior that holds only the element built above.
            parser.configData.behaviorsData = new ObservableCollection<BehavioursData> { new BehavioursData { behaviorNameData = "unattended", vendorDataElements = new ObservableCollection<VendorDataElementsAttributes> { element } } };

            Assert.Equal(expected, new ConfigValidator(parser).ValidateVendorInstallerDetails());
        }

        /// <summary>
        /// The first row gives a SUCCESS code of 0 and an option element, which the test expects
        /// the schema to accept. The word zero in place of a number is expected to fail it.
        /// </summary>
        [Theory]
        [InlineData("<mup><error_codes><SUCCESS>0</SUCCESS></error_codes><unattended><optionvalue switch=\"/s\" requiresvalue=\"false\" /></unattended></mup>", true)]
        [InlineData("<mup><error_codes><SUCCESS>zero</SUCCESS></error_codes></mup>", false)]  // schema error
        [InlineData("<mup><unattended></mup>", false)]                                        // not well formed
        [InlineData(null, false)]                                                             // missing file
        public void ValidateMUPSchemaChecksTheXmlFile(String xml, Boolean expected)
        {
            ConfigParser parser = new ConfigParser("unused.inf");
            // A null row points at a GUID-named file that is never written.
            parser.configData.mupXMLPath = xml == null ? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml") : TestFiles.Write("mup.xml", xml);

            Assert.Equal(expected, new ConfigValidator(parser).validateMUPSchema());
        }

        [Theory]
        [InlineData("pre.exe", "/s", true)]
        [InlineData("pre.txt", "/s", false)]             // not an exe
        [InlineData("pre.exe", "/v\"/qn", false)]        // unclosed double quote
        public void PrepostInstallerDetailsChecksTheInstaller(String name, String cmdParam, Boolean expected)
        {
            ConfigParser parser = new ConfigParser("unused.inf");
            String exePath = TestFiles.Write(name, "");
            // Only the pre installer is set here.
            parser.configData.preInstaller = new PrePostInstaller { exePath = exePath, CmdParam = cmdParam };

            Assert.Equal(expected, new ConfigValidator(parser).prepostInstallerDetails());
            // Expects the exe to be copied into the shared staging folder whenever it is named
            // pre.exe, even in the unclosed-quote row where the check returns false, and expects
            // no copy for pre.txt.
            Assert.Equal(name == "pre.exe", File.Exists(Path.Combine(MyGlobals.WUZip1tempfolderinfo.FullName, name)));
        }

        [Fact]
        public void PrepostInstallerDetailsReportsMissingInstallers()
        {
            ConfigParser parser = new ConfigParser("unused.inf");
            // The folder is never created, so neither installer path exists and the check must
            // return false.
            String folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            parser.configData.preInstaller = new PrePostInstaller { exePath = Path.Combine(folder, "pre.exe") };
            parser.configData.postInstaller = new PrePostInstaller { exePath = Path.Combine(folder, "post.exe") };

            Assert.False(new ConfigValidator(parser).prepostInstallerDetails());
        }
    }
}
