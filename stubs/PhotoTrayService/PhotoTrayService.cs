// Stand-in for the photo program whose image tray the designer shows, a host that is not rebuilt:
// it serves the photos of a folder through ITrayService and IStreamService over the same named
// pipe binding and addresses as the program, and raises the change callbacks to its subscribers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using Telranix.MediaExpert.Interop;

namespace Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PhotoTrayService : ITrayService, IStreamService, IDisposable
    {
        const string Address = "net.pipe://8B408EFE-EA51-4DF6-BBD4-53C73C7153F1/";
        readonly string folder;
        readonly List<ITrayChangeCallback> subscribers = new List<ITrayChangeCallback>();
        readonly ServiceHost host;

        public PhotoTrayService(string folder)
        {
            this.folder = folder;
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(ITrayService), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), Address + "TrayService");
            host.AddServiceEndpoint(typeof(IStreamService), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
                { MaxReceivedMessageSize = int.MaxValue, TransferMode = TransferMode.StreamedResponse }, Address + "StreamService");
            host.Open();
        }

        public static Guid IdOf(string file)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFileName(file).ToLowerInvariant())));
        }

        string FileOf(Guid id)
        {
            return Directory.GetFiles(folder).First(f => IdOf(f) == id);
        }

        public PhotoInfo[] GetPhotos()
        {
            return Directory.GetFiles(folder).Select(f => new PhotoInfo { Id = IdOf(f), Filename = f }).ToArray();
        }

        public void Ping() { }

        public void Subscribe()
        {
            lock (subscribers)
                subscribers.Add(OperationContext.Current.GetCallbackChannel<ITrayChangeCallback>());
        }

        public void Unsubscribe()
        {
            lock (subscribers)
                subscribers.Remove(OperationContext.Current.GetCallbackChannel<ITrayChangeCallback>());
        }

        public Stream DownloadPhoto(Guid photoId)
        {
            return File.OpenRead(FileOf(photoId));
        }

        public Stream GetPhotoThumbnail(Guid photoId)
        {
            MemoryStream thumbnail = new MemoryStream();
            using (Image photo = Image.FromFile(FileOf(photoId)))
            using (Image small = photo.GetThumbnailImage(64, 64 * photo.Height / photo.Width, null, IntPtr.Zero))
                small.Save(thumbnail, ImageFormat.Png);
            thumbnail.Position = 0;
            return thumbnail;
        }

        /// <summary>
        /// Puts a photo into the tray and tells the subscribers.
        /// </summary>
        public void AddPhoto(string file)
        {
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            foreach (ITrayChangeCallback subscriber in Subscribers())
                subscriber.OnTrayChanged();
        }

        /// <summary>
        /// Replaces a photo's file and tells the subscribers.
        /// </summary>
        public void ChangePhoto(string file, byte[] data)
        {
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(file)), data);
            foreach (ITrayChangeCallback subscriber in Subscribers())
                subscriber.OnPhotoChanged(IdOf(file));
        }

        ITrayChangeCallback[] Subscribers()
        {
            lock (subscribers)
                return subscribers.ToArray();
        }

        public void Dispose()
        {
            host.Close();
        }
    }
}
