/*
 * Keeps one image per thumbnail size index in a lazily created cache and fills that cache on
 * background threads. Reading Thumbnail returns the cached image for the current index; if it is
 * missing, the read starts an asynchronous load and returns the previous size's image meanwhile.
 * The completion callback raises change notifications so that bindings read the property again.
 * When IsESDVersion is set and the data is not yet final, a thread-pool worker waits on the shared
 * updateEvent, then clears the cache and raises Thumbnail so the next read reloads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using AexReader;
using Telranix.ContentBrowser.Extension.ItemInterfaces;
using ESDImageProcessor;
using System.Threading;
using ContentBroswer.Core;


namespace Telranix.ContentBrowser.Extension.TemplateItems
{
    public class TemplateImageItem : ContentItem, IMipmappedThumbnail, IThumbnailItem
    {

        #region Variables

        private bool _isFav;
        private bool _isLocked;
        public bool IsESDVersion { get; set; }
        public bool IsThumbnailReady { get; set; }
        public string LAXPath { get; set; }
        public int LAXIndex { get; set; }
        
        /// <summary>
        /// Passed by ref to GetThumbnailData, which may assign it; when it is non-null after a load
        /// that left the item not ready, DownloadImageThreadpool blocks on it.
        /// </summary>
        public ManualResetEvent updateEvent = null;
        /// <summary>
        /// Keyed by thumbnail size index; a null value marks a load that produced no data, so
        /// ContainsKey stays true and no new load starts for that index.
        /// </summary>
        protected Dictionary<int, ImageSource> dictImageSource;
        /// <summary>
        /// Holds the index in use before the latest change, whose cached image is shown as a
        /// fallback while the new size loads.
        /// </summary>
        private int lastThumbnailSizeIndex;
        private int thumbnailSizeIndex;


        #endregion Variables

        #region Properties

        public bool IsFavorite
        {
            get { return _isFav; }

            set
            {
                if (_isFav != value)
                {
                    _isFav = value;
                    this.RaisePropertyChanged("IsFavorite");
                }
            }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                if (_isLocked != value)
                {
                    _isLocked = value;
                    this.RaisePropertyChanged("IsLocked");
                }
            }
        }

        public int ThumbnailSizeIndex
        {
            get
            {
                return this.thumbnailSizeIndex;
            }
            set
            {
                if (this.thumbnailSizeIndex != value)
                {
                    // Changing from 1 to 2 stores 1 here, so Thumbnail keeps showing the size-1
                    // image until size 2 is cached.
                    this.lastThumbnailSizeIndex = this.thumbnailSizeIndex;
                    this.thumbnailSizeIndex = value;
                    
                    // Raising Thumbnail rather than the index makes bindings re-read the getter,
                    // and that read is what starts loading the new size.
                    this.RaisePropertyChanged("Thumbnail");
                }
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                // The cache is created lazily on first read; the loaders use it without a null
                // check, so Thumbnail must be read before any of them run.
                if (this.dictImageSource == null)
                {
                    this.dictImageSource = new Dictionary<int, ImageSource>();
                }
                lock (this.dictImageSource)
                {
                    if (!this.dictImageSource.ContainsKey(this.thumbnailSizeIndex))
                    {
                        LoadThumbnailDelegate ltd = new LoadThumbnailDelegate(this.LoadThumbnail_Async);
                        // Nothing marks an index as pending, so every read made before the load
                        // stores its entry starts another load for the same index.
                        ltd.BeginInvoke(this.thumbnailSizeIndex, new AsyncCallback(this.LoadThumbnail_AsyncCompleted), null);
                        if (this.dictImageSource.ContainsKey(this.lastThumbnailSizeIndex))
                        {
                            return this.dictImageSource[this.lastThumbnailSizeIndex];
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return this.dictImageSource[this.thumbnailSizeIndex];
                    }
                }
            }
        }

        public void ClearThumbnails()
        {
            if (this.dictImageSource != null)
            {
                lock (this.dictImageSource)
                {
                    this.dictImageSource.Clear();
                }
            }
        }

        #endregion Properties

        #region Constructors

        public TemplateImageItem()
        {
        }

        #endregion Constructors

        #region Delegates

        public delegate void LoadThumbnailDelegate(int idx);

        public void LoadThumbnail_Async(int idx)
        {
            // The IsESDVersion path may get data that is not final; the other path always counts
            // its result as final.
            if (this.IsESDVersion)
            {
                bool isUpdatingRequired = false;
                byte[] data = null;
                ESDImageProcessor.ESDImgProcessor esdImg = new ESDImageProcessor.ESDImgProcessor();
                // GetThumbnailData sets isUpdatingRequired and receives ThumbnailUpdate as a
                // callback for later updates.
                data = esdImg.GetThumbnailData(this.LAXPath, this.LAXIndex, idx, ref isUpdatingRequired, ref updateEvent, this.ThumbnailUpdate);
                if (data != null && data.Length > 0)
                {
                    // The item is ready only when no download is pending.
                    this.IsThumbnailReady = !isUpdatingRequired;
                    lock (this.dictImageSource)
                    {
                        this.dictImageSource[idx] = ContentItem.GetBitmapFromBytes(data);
                    }
                }
                else
                {
                    // Storing null still records the index, so the getter returns null for it and
                    // starts no reload until the cache is cleared.
                    this.IsThumbnailReady = !isUpdatingRequired;
                    lock (this.dictImageSource)
                    {
                        this.dictImageSource[idx] = null;
                    }
                }
            }
            else
            {
                // If this extraction throws, nothing is cached, and the completion callback drops
                // the failure.
                byte[] data = AexProcessor.ExtractThumbnailData(this.LAXPath, this.LAXIndex, idx);
                this.IsThumbnailReady = true;
                lock (this.dictImageSource)
                {
                    this.dictImageSource[idx] = ContentItem.GetBitmapFromBytes(data);
                }
            }
        }

        private void LoadThumbnail_AsyncCompleted(IAsyncResult ar)
        {
            System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
            LoadThumbnailDelegate ltd = (LoadThumbnailDelegate)result.AsyncDelegate;
            // EndInvoke completes the BeginInvoke call and rethrows any exception from
            // LoadThumbnail_Async here; a failed load is dropped with no change raised.
            try
            {
                ltd.EndInvoke(ar);
            }
            catch (Exception)
            {
                return;
            }
            // Raised before the readiness checks, so bindings pick up the newly cached image, or
            // null, in either branch.
            this.RaisePropertyChanged("Thumbnail");
            if (this.IsESDVersion)
            {
                if (!this.IsThumbnailReady)
                {
                    if (updateEvent != null)
                    {
                        // The wait runs on a pool thread so the completion callback returns at
                        // once.
                        ThreadPool.QueueUserWorkItem(this.DownloadImageThreadpool);
                    }
                }
                else
                {
                    this.RaisePropertyChanged("IsThumbnailReady");
                }
            }
            else
            {                
                this.RaisePropertyChanged("IsThumbnailReady");
            }
        }

        /// <summary>
        /// Acts only while the item is not ready: clearing the cache makes the next Thumbnail read
        /// reload every size, and the finally block raises the change even if clearing throws.
        /// </summary>
        protected void ThumbnailUpdate()
        {
            if (!this.IsThumbnailReady)
            {
                try
                {
                    ClearThumbnails();
                }
                finally
                {
                    this.RaisePropertyChanged("Thumbnail");
                }
            }
        }

        public void DownloadImageThreadpool(object threadContext)
        {
            // Blocks with no timeout until updateEvent is signalled.
            updateEvent.WaitOne();
            try
            {
                ClearThumbnails();
            }
            finally
            {
                this.RaisePropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// Runs synchronously and needs the cache to exist already, so Thumbnail must have been
        /// read before it; null or empty data leaves the cache and readiness unchanged.
        /// </summary>
        public void LoadThumbnail()
        {
            ESDImageProcessor.ESDImgProcessor esdImg = new ESDImageProcessor.ESDImgProcessor();
            byte[] data = esdImg.DownloadThumbnailData(this.LAXPath, this.LAXIndex, this.thumbnailSizeIndex);
            if (data != null && data.Length > 0)
            {
                lock (this.dictImageSource)
                {
                    // Dropping the other sizes forces them to be reloaded, so no older data is
                    // shown for them.
                    this.dictImageSource.Clear();
                    this.dictImageSource[this.thumbnailSizeIndex] = ContentItem.GetBitmapFromBytes(data);
                }
                this.IsThumbnailReady = true;
                this.RaisePropertyChanged("IsThumbnailReady");
                this.RaisePropertyChanged("Thumbnail");
            }
        }

        #endregion Delegates
    }
}
