/*
 * Stores two string settings, a server address and an API key, as indented JSON in a folder under
 * the user's local application data. Each read parses the whole file, and each write reads the
 * file, changes one field and writes the whole object back. Getting the file path creates the
 * folder if it is missing, so callers need no setup call first. Errors are swallowed: a failed
 * read returns an empty string and a failed write does nothing.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Nimbus.Core.Models;

namespace Nimbus.Core.Helpers
{
    public static class SettingsHelper
    {
        public static bool SettingsFileExists()
        {
            return File.Exists(SettingsFilePath());
        }

        public static string ReadSetting(string key)
        {
            try
            {
                // If the file is missing, ReadAllText throws and the catch returns "". If the file
                // holds JSON null, settings is null and the field access throws, which also ends
                // in "".
                string json = File.ReadAllText(SettingsFilePath());
                var settings = JsonConvert.DeserializeObject<Settings>(json);
                // Keys are matched after ToLower, so "ApiKey" and "APIKEY" both select the API
                // key, and any other key gives "".
                switch (key.ToLower())
                {
                    case "server":
                        return settings.Server;
                    case "apikey":
                        return settings.ApiKey;
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
            return "";
            }
        }

        public static void SetValue(string key, string value)
        {
            try
            {
                Settings settings = new Settings();
                if (SettingsFileExists())
                {
                    string json = File.ReadAllText(SettingsFilePath());
                    // The ?? keeps the fresh Settings when the file deserializes to null, so a
                    // write still succeeds on an empty or null file.
                    settings = JsonConvert.DeserializeObject<Settings>(json) ?? settings;
                }
                // An unknown key changes no field, but the file is still rewritten with its
                // current values.
                switch (key.ToLower())
                {
                    case "server":
                        settings.Server = value;
                        break;
                    case "apikey":
                        settings.ApiKey = value;
                        break;
                }
                File.WriteAllText(SettingsFilePath(), JsonConvert.SerializeObject(settings, Newtonsoft.Json.Formatting.Indented));
            }
            catch (Exception)
            {
            }
        }

        public static string SettingsFilePath()
        {
            if (!Directory.Exists(SettingsFolderPath()))
                Directory.CreateDirectory(SettingsFolderPath());

            return Path.Combine(SettingsFolderPath(), "applicationSettings.json");
        }

        public static string SettingsFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NimbusOffice");
        }

    }
}
