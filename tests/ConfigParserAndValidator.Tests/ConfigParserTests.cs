/*
 * Tests ConfigParser end to end on config text that TestFiles writes to temp files. A full config
 * must parse into the expected ConfigData. Malformed configs must make ParseAndCollectData return
 * false. The validity of a parsed config must follow its component ID.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ConfigParserAndValidator.Tests
{
    public class ConfigParserTests
    {
        /// <summary>
        /// This config exercises the parser's text rules. Text after ; is dropped, so ComponentID
        /// reads 123. Key and section names ignore case, so the second [ADDITIONAL_PARAMETERS] adds
        /// drivername to the same section. Outer quotes are removed and doubled quotes become one,
        /// turning "/s /v""/qn""" into /s /v"/qn". The &amp;quot; in enclose becomes a double
        /// quote. Appx sections come out ordered by number rather than by file order.
        /// </summary>
        const String FullConfig = @"; a full config
[additional_parameters]
ComponentID = 123 ; keys compare without regard to case
packageversion = 1.2.3
subsystem = Audio
supporteddevicenames = ""Device A, Device B""

[vendor_installer_details]
exepath = bin\setup.exe
exearchitecture = x64
timeout = 600
cmdparam = ""/s /v""""/qn""""""
staticwithinarchive = true

[error_codes]
SUCCESS = 0
REBOOT_REQUIRED = 3010

[unattended]
optionvalue =
switch = /s
containervalue =
switch = /v
enclose = ""&quot;""

[appx_config]
installusingdellinstaller = true

[appx_details_2]
mainappx = second.appx
foldername = second.zip

[appx_details_1]
mainappx = first.appx
foldername = first.zip

[ADDITIONAL_PARAMETERS]
drivername = Driver
";

        [Fact]
        public void ParseAndCollectDataReadsEverySection()
        {
            ConfigParser parser = new ConfigParser(TestFiles.Write("full.inf", FullConfig));

            Assert.True(parser.ParseAndCollectData());
            ConfigData data = parser.configData;
            Assert.Equal("123", data.additionalParameters.componentID);
            Assert.Equal("Device A, Device B", data.additionalParameters.supportedDeviceNames);
            Assert.Equal("Driver", data.additionalParameters.driverName);
            // executableName keeps only the file name from the exepath bin\setup.exe.
            Assert.Equal("setup.exe", data.vendorExeData.executableName);
            Assert.Equal(600, data.vendorExeData.timeout);
            Assert.Equal("/s /v\"/qn\"", data.vendorExeData.commandLineParameter);
            Assert.True(data.staticWithinArchive);
            Assert.Equal(new[] { "SUCCESS:0", "REBOOT_REQUIRED:3010" }, data.returnCodeDatas.Select(code => code.returnCodeNameData + ":" + code.returnCodeValueData));
            // The unattended section yields one behavior. Each optionvalue or containervalue line
            // starts an element, and the switch and enclose lines after it fill that element, so
            // only the Container element carries the enclose quote.
            Assert.Equal("unattended", data.behaviorsData.Single().behaviorNameData);
            Assert.True(data.behaviorsData[0].cmdWithContainer);
            Assert.Equal(new[] { "Option /s ", "Container /v \"" }, data.behaviorsData[0].vendorDataElements.Select(element => element.key + " " + element.switchAttribute + " " + element.enclose));
            Assert.True(data.isInstallAppUsingTorritixInstallerSelected);
            Assert.Equal(new[] { "first.appx first.zip", "second.appx second.zip" }, data.appxDatas.Select(appx => appx.mainAppx + " " + appx.folderName));
        }

        [Theory]
        [InlineData(null)]                                                                       // missing file
        [InlineData("[additional_parameters\ncomponentid = 1\n")]                                // header with no closing ]
        [InlineData("[additional_parameters]\ncomponentid = 1\ncolour = red\n")]                 // unknown key
        [InlineData("[extras]\ncomponentid = 1\n")]                                              // unsupported section
        [InlineData("[appx_details_1]\nmainappx = a.appx\n[appx_details_3]\nmainappx = b.appx\n")] // appx numbered with a gap
        [InlineData("[vendor_installer_details]\ntimeout = soon\n")]                             // timeout not a number
        [InlineData("[unattended]\nswitch = /s\n")]                                              // no optionvalue or containervalue first
        public void ParseAndCollectDataRejectsABadConfig(String config)
        {
            // A null case becomes a new GUID-named path under the temp folder, so the file does
            // not exist.
            String path = config == null ? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".inf") : TestFiles.Write("bad.inf", config);

            Assert.False(new ConfigParser(path).ParseAndCollectData());
        }

        [Theory]
        [InlineData("123", true)]
        [InlineData("abc", false)]
        public void ParsedConfigIsValidated(String componentId, Boolean expected)
        {
            String exePath = TestFiles.Write("setup.exe", "");
            // Points exepath at a file that exists so the full config can pass, leaving the
            // component ID to decide validity.
            String config = FullConfig.Replace("ComponentID = 123", "ComponentID = " + componentId).Replace(@"bin\setup.exe", exePath);
            ConfigParser parser = new ConfigParser(TestFiles.Write("job.inf", config));

            Assert.True(parser.ParseAndCollectData());
            Assert.Equal(expected, new ConfigValidator(parser).validateConfData());
        }
    }
}
