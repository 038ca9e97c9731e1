/*
 * Tests ActionDispatcher, which runs queued actions in order on its own thread and calls an idle
 * callback. It also runs TrayServiceClient over named pipes against a PhotoTrayService watching a
 * temp folder that holds one generated PNG.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Stubs;
using Telranix.MediaExpert.Interop;
using Xunit;

namespace ReminderApp.Tests
{
    public class PhotoTrayTests
    {
        [Fact]
        public void DispatcherPingsWhenIdleRunsActionsInOrderAndStopsOnDispose()
        {
            ManualResetEvent pinged = new ManualResetEvent(false);
            // The callback given here fires with nothing queued, which shows the idle ping.
            ActionDispatcher dispatcher = new ActionDispatcher(() => pinged.Set());
            Assert.True(pinged.WaitOne(2000));

            List<int> order = new List<int>();
            int callerThread = Thread.CurrentThread.ManagedThreadId, actionThread = callerThread;
            for (int i = 0; i < 5; i++)
            {
                // n copies i so each lambda keeps its own value instead of the loop's final one.
                int n = i;
                dispatcher.BeginInvoke(() => order.Add(n));
            }
            // Invoke waits for its action, and actions run in order, so all five queued adds are
            // done when it returns; it also records the running thread.
            dispatcher.Invoke(() => actionThread = Thread.CurrentThread.ManagedThreadId);
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, order);
            Assert.NotEqual(callerThread, actionThread);

            // Invoke rethrows the action's exception to the caller with its message intact.
            InvalidOperationException thrown = Assert.Throws<InvalidOperationException>(
                () => dispatcher.Invoke(() => { throw new InvalidOperationException("in action"); }));
            Assert.Equal("in action", thrown.Message);
            // An exception from a BeginInvoke action reaches no caller and does not stop the
            // dispatcher, as the next Invoke still runs.
            dispatcher.BeginInvoke(() => { throw new IOException(); });
            dispatcher.Invoke(() => order.Add(5));
            Assert.Equal(6, order.Count);

            dispatcher.Dispose();
            // After Dispose, Invoke throws, while BeginInvoke is dropped silently; the sleep gives
            // a still-running worker time to show otherwise.
            Assert.Throws<ObjectDisposedException>(() => dispatcher.Invoke(() => order.Add(6)));
            bool ranAfterDispose = false;
            dispatcher.BeginInvoke(() => ranAfterDispose = true);
            Thread.Sleep(200);
            Assert.False(ranAfterDispose);
        }

        [Fact]
        public void ClientListsDownloadsAndHearsChangesOfTrayPhotos()
        {
            // Named pipes run on Windows only; there this runs the client against the stand-in.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            string folder = Path.Combine(Path.GetTempPath(), "tray-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            string photo = Path.Combine(folder, "red.png");
            // A 128 by 64 photo, whose thumbnail is expected to be 64 wide.
            using (Bitmap bitmap = new Bitmap(128, 64))
                bitmap.Save(photo, ImageFormat.Png);
            ManualResetEvent trayChanged = new ManualResetEvent(false);
            Guid changed = Guid.Empty;
            ManualResetEvent photoChanged = new ManualResetEvent(false);
            // Both events are static and attached before the service starts, so the tray change
            // after startup is not missed.
            TrayServiceClient.TrayChanged += () => trayChanged.Set();
            TrayServiceClient.PhotoChanged += id => { changed = id; photoChanged.Set(); };
            using (PhotoTrayService service = new PhotoTrayService(folder))
            {
                PhotoInfo[] photos = TrayServiceClient.GetPhotos();
                // Ids come from the file path through PhotoTrayService.IdOf.
                Assert.Equal(new[] { PhotoTrayService.IdOf(photo) }, photos.Select(p => p.Id));
                Assert.True(trayChanged.WaitOne(5000));
                MemoryStream copy = new MemoryStream();
                TrayServiceClient.DownloadPhoto(photos[0].Id).CopyTo(copy);
                Assert.Equal(File.ReadAllBytes(photo), copy.ToArray());
                using (Image thumbnail = Image.FromStream(TrayServiceClient.GetPhotoThumbnail(photos[0].Id)))
                    Assert.Equal(64, thumbnail.Width);

                // Changing the photo, here with its own bytes, must raise PhotoChanged carrying
                // the same id.
                service.ChangePhoto(photo, copy.ToArray());
                Assert.True(photoChanged.WaitOne(5000));
                Assert.Equal(photos[0].Id, changed);
            }
        }
    }
}
