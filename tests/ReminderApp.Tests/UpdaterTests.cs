/*
 * Tests ProductUpdater against a ProductUpdateServiceStub that serves the lines of updates.txt,
 * with fix.exe alongside them in a temp folder. The constructor writes those files and points the
 * updater's service URL setting at the stub. It then clears registry settings and earlier
 * downloads, so each test starts without prior state; Dispose shuts the stub down. The tests cover
 * update ids per product and version, an optional offer made once, update details, whole and
 * resumed downloads on the updater's background worker, and settings kept in the registry. They
 * also cover bad answers, an unreachable service and an unregistered product.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JalroZo;
using LorriTro;
using Microsoft.Win32;
using Stubs;
using Xunit;

namespace ReminderApp.Tests
{
    public class UpdaterTests : IDisposable
    {
        static readonly Version Version2 = new Version(2, 0, 0, 0);
        readonly string folder = Path.Combine(Path.GetTempPath(), "updates-" + Guid.NewGuid());
        /// <summary>
        /// Filled with seeded random bytes so that the size and content of a download can be
        /// compared exactly.
        /// </summary>
        readonly byte[] fileData = new byte[3000];
        readonly ProductUpdateServiceStub service;

        public UpdaterTests()
        {
            Directory.CreateDirectory(folder);
            new Random(5).NextBytes(fileData);
            File.WriteAllBytes(Path.Combine(folder, "fix.exe"), fileData);
            // Tab-separated lines; the assertions below read the fields as product, version, id,
            // name, description, file, banner URL, severity and type, and the last line's id is
            // not a number.
            File.WriteAllLines(Path.Combine(folder, "updates.txt"), new[] {
                "77\t2.0.0.0\t501\tFix\tFixes printing\tfix.exe\thttp://localhost/banner.png\t2\t1",
                "77\t2.0.0.0\t502\tFix 2\tMore\tfix.exe\t\t1\t1",
                "77\t1.0.0.0\t400\tOld\tOld\tfix.exe\t\t1\t1",
                "10077\t2.0.0.0\t602\tHeld\tOptional\tfix.exe\t\t0\t3",
                "10078\t2.0.0.0\t601\tExtra\tOptional\tfix.exe\t\t0\t3",
                "79\t2.0.0.0\t701\tGood\tGood\tfix.exe\t\t1\t1",
                "79\t2.0.0.0\tbad\tBad\tBad\tfix.exe\t\t1\t1" });
            service = new ProductUpdateServiceStub(Path.Combine(folder, "updates.txt"));
            PointUpdaterAt(service.Url);
            // Removes registry state from earlier runs so the optional-offer and settings tests
            // start from defaults.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Telranix North America", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\UpdaterTest", false);
            // Deletes earlier downloads of updates 501 and 601 so that a download starts from zero
            // bytes.
            foreach (int id in new[] { 501, 601 })
                File.Delete(Path.Combine(ProductUpdater.GetTempFileFolder(), id + ".exe"));
        }

        public void Dispose()
        {
            service.Dispose();
        }

        static void PointUpdaterAt(string url)
        {
            JalroZo.Properties.Settings.Default["JalroZo_EllaRoUpdateService_ProductUpdateService"] = url;
        }

        /// <summary>
        /// Attaches the completion handler before starting the updater's background worker, then
        /// blocks up to 30 seconds and returns the worker's boolean result.
        /// </summary>
        static bool Download(ProductUpdater updater, UpdateInfo info)
        {
            bool result = false;
            ManualResetEvent done = new ManualResetEvent(false);
            updater.Downloader.RunWorkerCompleted += (s, e) => { result = (bool)e.Result; done.Set(); };
            updater.Downloader.RunWorkerAsync(info);
            Assert.True(done.WaitOne(30000));
            return result;
        }

        [Fact]
        public void ChecksForUpdatesAndChoosesOptionalUpdateOnce()
        {
            ProductUpdater updater = new ProductUpdater();
            Assert.True(updater.CheckinternetConnectivity());
            Assert.Equal(new[] { 501, 502 }, updater.GetUpdateIds(77, Version2));
            // an update just checked holds the optional offer back
            Assert.Null(updater.GetOptionalUpdateInfo(77, Version2));

            // Product 78 is offered update 601 the first time, and the same call afterwards
            // returns null.
            UpdateInfo optional = updater.GetOptionalUpdateInfo(78, Version2);
            Assert.Equal(601, optional.ID);
            Assert.Equal("Extra", optional.Name);
            Assert.Null(updater.GetOptionalUpdateInfo(78, Version2));
        }

        [Fact]
        public void ReadsUpdateInfoAndDownloadsWholeAndResumed()
        {
            ProductUpdater updater = new ProductUpdater();
            UpdateInfo info = updater.GetUpdateInfo(501);
            Assert.Equal("Fix", info.Name);
            Assert.Equal("Fixes printing", info.Description);
            Assert.Equal("http://localhost/banner.png", info.BannerURL);
            Assert.Equal(2, info.Severity);
            Assert.Equal(1, info.Type);
            // The size is taken from the remote file and downloadedSize from the local file, which
            // the constructor deleted.
            Assert.Equal(fileData.Length, info.RemoteFileSize);
            Assert.Equal(0, info.downloadedSize);
            Assert.True(Download(updater, info));
            Assert.Equal(fileData, File.ReadAllBytes(info.LocalFilename));

            // Cutting the local file to its first 1000 bytes makes the next info report 1000
            // already downloaded, and a new updater completes it to the full source bytes.
            File.WriteAllBytes(info.LocalFilename, fileData.Take(1000).ToArray());
            info = updater.GetUpdateInfo(501);
            Assert.Equal(1000, info.downloadedSize);
            Assert.True(Download(new ProductUpdater(), info));
            Assert.Equal(fileData, File.ReadAllBytes(info.LocalFilename));
        }

        [Fact]
        public void UpdateSettingsAreKeptUnderApplicationPath()
        {
            ProductUpdater updater = new ProductUpdater { ApplicationRegistryPath = @"Software\UpdaterTest" };
            // Defaults when the path holds no values: auto check on, interval 30 and no next
            // update time.
            Assert.True(updater.IsAutoCheck4Updates);
            Assert.Equal(30, updater.AutoUpdateInterval);
            Assert.Equal(DateTime.MinValue, updater.NextUpdateTime);
            DateTime next = new DateTime(2027, 1, 5, 10, 30, 0);
            updater.IsAutoCheck4Updates = false;
            updater.AutoUpdateInterval = 7;
            updater.LastUpdateId = 501;
            updater.NextUpdateTime = next;
            // A new instance at the same path reads back every value written, so they are kept in
            // the registry and not in the object.
            updater = new ProductUpdater { ApplicationRegistryPath = @"Software\UpdaterTest" };
            Assert.False(updater.IsAutoCheck4Updates);
            Assert.Equal(7, updater.AutoUpdateInterval);
            Assert.Equal(501, updater.LastUpdateId);
            Assert.Equal(next, updater.NextUpdateTime);
        }

        [Fact]
        public void BadAnswersAndNoConnectionGiveNoUpdates()
        {
            ProductUpdater updater = new ProductUpdater();
            // an id that is no number is skipped, the others stay
            Assert.Equal(new[] { 701 }, updater.GetUpdateIdsInternal(79, Version2));
            Assert.Null(updater.GetUpdateInfo(999));

            // Nothing is expected to answer on port 1, so connectivity is false and the id list is
            // empty rather than an exception.
            PointUpdaterAt("http://localhost:1/ProductUpdateService.asmx");
            updater = new ProductUpdater();
            Assert.False(updater.CheckinternetConnectivity());
            Assert.Empty(updater.GetUpdateIds(77, Version2));
        }

        [Fact]
        public void ProductIsNotRegisteredOnCleanMachine()
        {
            // SetIsRegistered shows WPF message boxes, which do not load here: it is followed through the code
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorriTro", "9901");
            // Deleting the product's folder under local application data leaves nothing that could
            // count as registration.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Assert.False(RegisterProduct.IsRegistered(9901));
        }
    }
}
