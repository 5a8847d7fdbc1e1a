/*
 * Checks that settings saved through SettingsHelper go to a JSON file under the local application
 * data folder and read back by key regardless of case, with an unknown key reading as an empty
 * string.
 */
using System;
using System.IO;
using Nimbus.Core.Helpers;
using Xunit;

namespace Nimbus.Core.Tests
{
    public class SettingsHelperTests
    {
        [Fact]
        public void SavesServerAndApiKeyAndReadsThemBackInAnyCase()
        {
            // LocalApplicationData follows XDG_DATA_HOME on Linux, so the real user's settings stay untouched.
            string dataHome = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            // The new data folder starts empty, so no settings file exists yet.
            Assert.False(SettingsHelper.SettingsFileExists());
            Assert.Equal("", SettingsHelper.ReadSetting("server"));

            // Saved as Server and APIKEY, then read back as server and ApiKey.
            SettingsHelper.SetValue("Server", "http://localhost:5042/");
            SettingsHelper.SetValue("APIKEY", "key-1");

            Assert.Equal(Path.Combine(dataHome, "NimbusOffice", "applicationSettings.json"), SettingsHelper.SettingsFilePath());
            Assert.True(SettingsHelper.SettingsFileExists());
            Assert.Equal("http://localhost:5042/", SettingsHelper.ReadSetting("server"));
            Assert.Equal("key-1", SettingsHelper.ReadSetting("ApiKey"));
            Assert.Equal("", SettingsHelper.ReadSetting("proxy"));
        }
    }
}
