/*
 * Tests the service and the version helper against an HTTP daemon run in the same process. The
 * fixture writes daemon.json with the key test-key, profiles p1 (online) and p2 (offline) and one
 * lite account. It then starts the daemon on a port the system chooses and is shared by every test
 * in the class. Tests check answers against that data and expect null or false for a wrong or
 * empty key.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Nimbus.Core.Helpers;
using Nimbus.Core.Models;
using Nimbus.Core.Services;
using Xunit;

namespace Nimbus.Core.Tests
{
    // Starts the stand-in daemon in-process on a free loopback port, with data of the test's own.
    public class DaemonFixture : IDisposable
    {
        /// <summary>
        /// A fresh temporary folder holds the daemon's data and the files sent to it; Dispose
        /// deletes it.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory().FullName;
        public readonly WebApplication Daemon;

        public DaemonFixture()
        {
            File.WriteAllText(Path.Combine(Folder, "daemon.json"), @"{ ""apiKey"": ""test-key"",
                ""addressBook"": [ { ""profileIdentifier"": ""p1"", ""profileName"": ""Legal"", ""online"": true },
                                   { ""profileIdentifier"": ""p2"", ""profileName"": ""Finance"", ""online"": false } ],
                ""liteAccounts"": [ { ""emailAddress"": ""jane@example.com"", ""transferLimit"": 100 } ] }");
            // Port 0 lets the system choose a free port, and the daemon finds daemon.json through
            // the folder setting.
            Daemon = DaemonStub.Create(new[] { "--urls", "http://127.0.0.1:0", "--folder", Folder });
            Daemon.StartAsync().Wait();
        }

        /// <summary>
        /// After start, Urls holds the address actually bound, including the chosen port.
        /// </summary>
        public string Server => Daemon.Urls.First();

        public RestSharpNimbusService Service(string apiKey = "test-key") => new RestSharpNimbusService(Server, apiKey);

        public void Dispose()
        {
            Daemon.StopAsync().Wait();
            Directory.Delete(Folder, true);
        }
    }

    public class DaemonTests : IClassFixture<DaemonFixture>
    {
        private readonly DaemonFixture _daemon;

        public DaemonTests(DaemonFixture daemon)
        {
            _daemon = daemon;
        }

        [Fact]
        public void ChecksForUpgradeAgainstTheUpgradeInformation()
        {
            string assemblyFolder = Path.GetDirectoryName(typeof(VersionHelper).Assembly.Location);
            Assert.Equal(File.ReadAllText(Path.Combine(assemblyFolder, "Version.txt")), VersionHelper.GetVersionNumber());
            // VersionHelper reads the upgrade information address from this file beside its
            // assembly, so each case below reads the upgrade.json it writes.
            File.WriteAllText(Path.Combine(assemblyFolder, "UpgradeInformationUrl.txt"), _daemon.Server + "/upgrade.json");

            // Updated one day ago with ten days to apply leaves 10 - 1 = 9 days, a little less at
            // check time, hence the range 8.9 to 9.0.
            CheckForUpgrade("9.9.9.9", -1, 10, "http://localhost/new.msi");
            Assert.True(VersionHelper.UpgradeAvaliable);
            Assert.False(VersionHelper.UpgradeRequired);
            Assert.InRange(VersionHelper.DaysRemaining, 8.9, 9.0);
            Assert.Equal("http://localhost/new.msi", VersionHelper.DownloadUrl);

            // Updated twenty days ago with ten days to apply is about ten days overdue, so the
            // upgrade is required.
            CheckForUpgrade("9.9.9.9", -20, 10, "http://localhost/new.msi");
            Assert.True(VersionHelper.UpgradeAvaliable && VersionHelper.UpgradeRequired);
            Assert.True(VersionHelper.DaysRemaining < 0);

            // An upgrade to the version already running is not offered.
            CheckForUpgrade(VersionHelper.GetVersionNumber(), -20, 10, "http://localhost/new.msi");
            Assert.False(VersionHelper.UpgradeAvaliable || VersionHelper.UpgradeRequired);

            // An ftp download link is expected to be dropped altogether, leaving no URL.
            CheckForUpgrade("9.9.9.9", -20, 10, "ftp://localhost/new.msi");
            Assert.False(VersionHelper.UpgradeAvaliable || VersionHelper.UpgradeRequired);
            Assert.Null(VersionHelper.DownloadUrl);
        }

        private void CheckForUpgrade(string version, int lastUpdatedDays, int applyWithinDays, string downloadPath)
        {
            var upgrade = new VersionUpgrade { lastUpdated = DateTime.Now.AddDays(lastUpdatedDays), version = version, applyWithinDays = applyWithinDays, downloadPath = downloadPath };
            File.WriteAllText(Path.Combine(_daemon.Folder, "upgrade.json"), JsonConvert.SerializeObject(upgrade));
            // Resetting the static results first stops values left by an earlier case from
            // satisfying the next assertions.
            VersionHelper.UpgradeAvaliable = VersionHelper.UpgradeRequired = false;
            VersionHelper.DaysRemaining = 0;
            VersionHelper.DownloadUrl = null;
            VersionHelper.CheckForUpgrade();
        }

        [Fact]
        public void TellsWhetherTheDaemonIsRunning()
        {
            // Binding port 0 and releasing it gives a port where nothing listens.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.True(_daemon.Service().IsNimbusRunning());
            Assert.False(new RestSharpNimbusService("http://127.0.0.1:" + freePort, "test-key").IsNimbusRunning());
        }

        [Fact]
        public void AcceptsOnlyTheDaemonsKey()
        {
            Assert.True(_daemon.Service().IsNimbusTokenOk());
            Assert.False(_daemon.Service("wrong-key").IsNimbusTokenOk());
            Assert.False(_daemon.Service("").IsNimbusTokenOk());
        }

        [Fact]
        public void ListsTheAddressBook()
        {
            var entries = _daemon.Service().GetAddressBookEntries().ToList();

            // Entries come back in daemon.json order, and a combo item prints as its profile name.
            Assert.Equal(new[] { "p1", "p2" }, entries.Select(entry => entry.ProfileIdentifier));
            Assert.Equal("Legal", new ComboListItem { ProfileName = entries[0].ProfileName, ProfileIdentifier = entries[0].ProfileIdentifier }.ToString());
            // A refused key gives null rather than an empty list.
            Assert.Null(_daemon.Service("wrong-key").GetAddressBookEntries());
        }

        [Fact]
        public void ListsTheLiteAccounts()
        {
            var account = Assert.Single(_daemon.Service().GetLiteAccounts());

            Assert.Equal("jane@example.com", account.EmailAddress);
            Assert.Equal(100, account.TransferLimit);
            Assert.Null(_daemon.Service("wrong-key").GetLiteAccounts());
        }

        [Fact]
        public void TellsWhetherAnEndpointIsOnline()
        {
            Assert.True(_daemon.Service().IsEndpointOnline("p1"));
            Assert.False(_daemon.Service().IsEndpointOnline("p2"));
        }

        [Fact]
        public void SendsAFileThatTheDaemonHolds()
        {
            // Bytes 0 and 255 check that the data survives the Base64 encoding that the daemon
            // decodes.
            byte[] data = { 0, 1, 2, 250, 255 };

            Assert.True(_daemon.Service().Send("p1", "contract.docx", data));
            // The daemon writes what it receives to outbox, then the profile, then the file name,
            // under its folder.
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_daemon.Folder, "outbox", "p1", "contract.docx")));
            Assert.False(_daemon.Service("").Send("p1", "empty-key.docx", data));
        }
    }
}
