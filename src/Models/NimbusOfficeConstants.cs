namespace Nimbus.Core.Models
{
    public static class NimbusOfficeConstants
    {
        /// <summary>
        /// SettingsHelper repeats this folder and file name as literals, so a change must be made
        /// in both places.
        /// </summary>
        public const string SettingsFolder = "NimbusOffice";
        public const string SettingsFile = "applicationSettings.json";

        //Files used to source upgrade information (should not require code changes)
        public const string UpgradeInformationUrlFile = "UpgradeInformationUrl.txt";
        /// <summary>
        /// Compared as exact text with the upgrade data's version string.
        /// </summary>
        public const string VersionNumberFile = "Version.txt"; //e.g. 1.0.0.1181

                                                              //Defaults
        public const string DefaultServerUrl = "https://localhost.daemonhost.example:5042/";
    }
}
