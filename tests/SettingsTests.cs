/*
 * Checks that CaptureSettings properties persist in the INI file under the user app-data path,
 * comparing what the properties return with the raw text read and written through the
 * GetPrivateProfileString and WritePrivateProfileString wrappers.
 */
using System.IO;
using System.Text;
using NorviTo;
using Xunit;

namespace Tests
{
    [Collection("Capture")]
    public class SettingsTests
    {
        private static string IniFile => Path.Combine(CaptureSettings.UserAppDataPath, CaptureSettings.IniFilename);

        /// <summary>
        /// Returns "absent" when the key is missing, so a test can tell a missing key from an empty
        /// one; values longer than the 256-character buffer come back cut short.
        /// </summary>
        private static string Stored(string section, string key)
        {
            var value = new StringBuilder(256);
            CaptureSettings.GetPrivateProfileString(section, key, "absent", value, 256, IniFile);
            return value.ToString();
        }

        [Fact]
        public void ASetValueIsKeptUnderItsSectionAndReadsBack()
        {
            // A second write, with another key written in between, must replace the first and not
            // add a line: the file keeps one IntegrationTime= line, under Xray and not under
            // Automation.
            CaptureSettings.IntegrationTime = 1234;
            CaptureSettings.CorrectionFilesFolder = "/data/correction";
            CaptureSettings.IntegrationTime = 1300;

            Assert.Equal(1300u, CaptureSettings.IntegrationTime);
            Assert.Equal("/data/correction", CaptureSettings.CorrectionFilesFolder);
            Assert.Equal("1300", Stored("Xray", "IntegrationTime"));
            Assert.Equal("absent", Stored("Automation", "IntegrationTime"));
            Assert.Single(File.ReadAllLines(IniFile), line => line.StartsWith("IntegrationTime="));
        }

        [Fact]
        public void AMissingKeyReadsItsDefaultAndIsWrittenBack_AValueThatDoesNotParseReadsTheDefault()
        {
            // The key is absent before the property is read; the read returns the default 5 and
            // stores "5".
            Assert.Equal("absent", Stored("General", "AutoAcceptDelay"));
            Assert.Equal(5, CaptureSettings.AutoAcceptDelay);
            Assert.Equal("5", Stored("General", "AutoAcceptDelay"));

            // Text that does not parse, such as "soon" or "-1x", makes the property return its
            // default of 500 or 250.
            CaptureSettings.WritePrivateProfileString("Automation", "AutomationDelay", "soon", IniFile);
            Assert.Equal(500, CaptureSettings.AutomationDelay);
            CaptureSettings.WritePrivateProfileString("Xray", "TriggeringLevel", "-1x", IniFile);
            Assert.Equal(250, CaptureSettings.TriggeringLevel);
        }
    }
}
