/*
 * Runs one command per call, picked by the first argument: show or save settings, check the server
 * and key, list address book entries or lite accounts, send a file, or check for an upgrade. Each
 * command that talks to the server builds a fresh service from the saved server, or a default, and
 * the saved key. Anything else prints the usage line.
 */
using System;
using System.IO;
using Nimbus.Core.Helpers;
using Nimbus.Core.Models;
using Nimbus.Core.Services;

namespace Nimbus.Example
{
    // Does the caller's part of the library: one command a job.
    public static class Program
    {
        public static void Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "settings":
                    // Only exactly two extra words save a setting; with any other count the
                    // current values are just printed.
                    if (args.Length == 3)
                        SettingsHelper.SetValue(args[1], args[2]);
                    Console.WriteLine("file: " + SettingsHelper.SettingsFilePath());
                    Console.WriteLine("server: " + SettingsHelper.ReadSetting("server"));
                    Console.WriteLine("apikey: " + SettingsHelper.ReadSetting("apikey"));
                    break;
                case "status":
                {
                    var service = CreateService();
                    Console.WriteLine("server: " + ServerInUse());
                    Console.WriteLine("running: " + service.IsNimbusRunning());
                    Console.WriteLine("token ok: " + service.IsNimbusTokenOk());
                    break;
                }
                case "addressbook":
                {
                    var service = CreateService();
                    var entries = service.GetAddressBookEntries();
                    if (entries == null)
                        Console.WriteLine("no address book (is the key right?)");
                    // A null list, as a wrong key gives, becomes an empty array, so the loop runs
                    // no times after the message.
                    foreach (var entry in entries ?? new AddressBookEntry[0])
                    {
                        var item = new ComboListItem { ProfileName = entry.ProfileName, ProfileIdentifier = entry.ProfileIdentifier };
                        // The item prints as its profile name, and the online state is asked once
                        // per entry.
                        Console.WriteLine(item + " (" + item.ProfileIdentifier + ") online: " + service.IsEndpointOnline(entry.ProfileIdentifier));
                    }
                    break;
                }
                case "liteaccounts":
                    // Without braces, accounts is scoped to the whole switch, so no other case can
                    // reuse the name.
                    var accounts = CreateService().GetLiteAccounts();
                    if (accounts == null)
                        Console.WriteLine("no lite accounts (is the key right?)");
                    foreach (var account in accounts ?? new LiteAccountEntry[0])
                        Console.WriteLine(account.EmailAddress + " transfer limit: " + account.TransferLimit);
                    break;
                // Any other argument count falls through to usage, and only the file's name,
                // without its folder, is sent.
                case "send" when args.Length == 3:
                    Console.WriteLine("sent: " + CreateService().Send(args[1], Path.GetFileName(args[2]), File.ReadAllBytes(args[2])));
                    break;
                case "upgrade":
                    Console.WriteLine("version: " + VersionHelper.GetVersionNumber());
                    // The values printed next are static properties that this call sets, so it
                    // must run first.
                    VersionHelper.CheckForUpgrade();
                    Console.WriteLine("upgrade available: " + VersionHelper.UpgradeAvaliable);
                    Console.WriteLine("upgrade required: " + VersionHelper.UpgradeRequired);
                    Console.WriteLine("days remaining: " + VersionHelper.DaysRemaining);
                    Console.WriteLine("download: " + VersionHelper.DownloadUrl);
                    break;
                default:
                    Console.WriteLine("usage: settings [server URL | apikey KEY] | status | addressbook | liteaccounts | send PROFILE FILE | upgrade");
                    break;
            }
        }

        // The saved server, or the default while none is saved.
        private static string ServerInUse()
        {
            string server = SettingsHelper.ReadSetting("server");
            // A server that was never saved reads back as an empty string, which picks the
            // default.
            return string.IsNullOrEmpty(server) ? NimbusOfficeConstants.DefaultServerUrl : server;
        }

        private static RestSharpNimbusService CreateService()
        {
            return new RestSharpNimbusService(ServerInUse(), SettingsHelper.ReadSetting("apikey"));
        }
    }
}
