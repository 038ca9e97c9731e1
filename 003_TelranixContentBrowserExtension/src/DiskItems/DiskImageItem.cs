/*
 * Gives the files of a disk folder keywords and lazily loaded thumbnails. Reading Thumbnail while
 * it is empty and no read is under way queues the item on a request manager that all items share
 * and that is started once, when the class first loads. The processors that
 * DiskThumbnailProcessorFactory makes for that manager read each file's bytes and pass them to
 * SignalThumbnailReady. That method either sets Thumbnail, which raises the change notice, or
 * counts a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using BrowserUtil;
using ContentBroswer.Core;
using Telranix.ContentBrowser.Extension.ItemInterfaces;

namespace Telranix.ContentBrowser.Extension.DiskItems
{
    /// <summary>
    /// A file of a disk folder. Its keywords are the words of its name; reading its thumbnail asks
    /// the browser's request manager for it, whose thread pool reads the file and hands it back.
    /// </summary>
    public class DiskImageItem : ContentItem, ISearchableItem, IThumbnailItem, IDownloadableThumbnail
    {
        static readonly RequestManager s_requests = StartRequests();
        private ImageSource _thumbnail;

        static RequestManager StartRequests()
        {
            RequestManager requests = new RequestManager(new DiskThumbnailProcessorFactory());
            requests.StartPumpRequest();
            return requests;
        }

        public string DiskPath { get; set; }

        public string[] Keywords
        {
            get
            {
                // Example: the Name "Summer_Beach-01.jpg" loses its extension and is lowercased to
                // "summer_beach-01", then splits into summer, beach and 01; a null Name gives an
                // empty array.
                return System.IO.Path.GetFileNameWithoutExtension(Name ?? "").ToLower()
                    .Split(new[] { ' ', '_', '-', '.' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                // IsDownloading stops repeated reads from queuing the item again while a read is
                // pending; the getter returns null until the data arrives, and the setter's change
                // notice then lets bound views fetch the image.
                if (_thumbnail == null && !IsDownloading)
                    s_requests.AddRequests(new List<IDownloadableThumbnail> { this });
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                RaisePropertyChanged("Thumbnail");
            }
        }

        public bool IsThumbnailCached { get { return _thumbnail != null; } }
        public string CachedThumbnailPath { get; set; }
        public bool IsDownloading { get; set; }
        public byte FailedCount { get; set; }

        public void SignalThumbnailReady(byte[] data)
        {
            IsDownloading = false;
            // Null data marks a failed read: FailedCount goes up, Thumbnail stays null and
            // IsDownloading is cleared, so the next read of Thumbnail queues the item again.
            if (data == null)
                FailedCount++;
            else
                Thumbnail = GetBitmapFromBytes(data);
        }
    }

    /// <summary>
    /// Reads the files of disk items for their thumbnails.
    /// </summary>
    class DiskThumbnailProcessor : IThumbnailProcessor
    {
        public bool Allocated { get; set; }

        public void Process(List<IDownloadableThumbnail> list)
        {
            // The foreach casts every entry to DiskImageItem, so a list that holds any other
            // thumbnail type throws InvalidCastException.
            foreach (DiskImageItem item in list)
            {
                item.IsDownloading = true;
                byte[] data = null;
                try
                {
                    // Only IOException is caught, and it leaves data null so the item records a
                    // failure; CachedThumbnailPath is set only after a successful read.
                    data = File.ReadAllBytes(item.DiskPath);
                    item.CachedThumbnailPath = item.DiskPath;
                }
                catch (IOException) { }
                item.SignalThumbnailReady(data);
            }
        }
    }

    class DiskThumbnailProcessorFactory : IThumbnailProcessorFactory
    {
        public IThumbnailProcessor CreateProcessor()
        {
            return new DiskThumbnailProcessor();
        }
    }
}
