/*
 * Decides whether an upgrade exists by comparing the version text in a file beside the running
 * assembly with JSON downloaded from a URL read from a second file there. CheckForUpgrade must run
 * before the static properties mean anything, and they keep its results for the life of the
 * process. A successful check only ever sets the flags to true. Any exception clears both flags
 * and DownloadUrl but leaves DaysRemaining as it was.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using Newtonsoft.Json;
using Nimbus.Core.Models;

namespace Nimbus.Core.Helpers
{
    public static class VersionHelper
    {
        public static bool UpgradeAvaliable { get; set; }
        public static bool UpgradeRequired { get; set; }
        public static string DownloadUrl { get; set; }
        public static double DaysRemaining { get; set; }


        public static string GetVersionNumber()
        {
            string currentVersion = "0.0.0.0";
            string versionPath = Path.Combine(GetWorkingDirectory(), NimbusOfficeConstants.VersionNumberFile);
            if (File.Exists(versionPath))
                currentVersion = File.ReadAllText(versionPath).Trim();
            return currentVersion;
        }

        public static void CheckForUpgrade()
        {
            try
            {
                var upgrade = GetVersionUpgradeData();
                // Downloaded text without "http" yields null here, and the properties stay
                // unchanged.
                if (upgrade == null)
                    return;
               
                // Any difference in the version string marks an upgrade as available.
                if(upgrade.version != GetVersionNumber())
                    UpgradeAvaliable = true;
                
                // For example, lastUpdated plus 14 days sets the deadline, and once it passes an
                // available upgrade becomes required.
                DateTime dateLimit = upgrade.lastUpdated.AddDays(upgrade.applyWithinDays);
                if (UpgradeAvaliable && DateTime.Now > dateLimit)
                    UpgradeRequired = true;

                // This is set even when no upgrade is available, and it turns negative after the
                // deadline. For example, lastUpdated 10 days ago with applyWithinDays 14 gives
                // about 4.
                DaysRemaining = (dateLimit - DateTime.Now).TotalDays;
                DownloadUrl = upgrade.downloadPath;
            }
            catch
            {
                UpgradeRequired = false;
                UpgradeAvaliable = false;
                DownloadUrl = null;
            }
        }

        private static VersionUpgrade GetVersionUpgradeData()
        {
            // If the URL file is missing this is null, DownloadString then throws, and the
            // exception reaches the catch in CheckForUpgrade.
            var upgradeInformationUrl = GetUpgradeInformationUrl();

            using (var client = new WebClient())
            {
                // This sets the protocol for the whole process, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var jsonFile = client.DownloadString(upgradeInformationUrl);
                if (!jsonFile.Contains("http"))  //Did we actually get hold of a file
                    return null;
                return JsonConvert.DeserializeObject<VersionUpgrade>(jsonFile);
            }
        }

        private static string GetUpgradeInformationUrl()
        {
            string path = Path.Combine(GetWorkingDirectory(), NimbusOfficeConstants.UpgradeInformationUrlFile);

            if (File.Exists(path))
                return File.ReadAllText(path);
            else
                return null;
        }

        private static string GetWorkingDirectory()
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // CodeBase is a file URI, so it is converted to a local path before the directory is
            // taken.
            Uri uri = new Uri(currentAssembly.CodeBase);
            return Path.GetDirectoryName(uri.LocalPath);
        }
    }
}
