/*
 * Keeps decoded thumbnails for each size index in a cache dictionary held through a weak
 * reference, so the garbage collector may drop the cache and each access re-creates it. Reading
 * Thumbnail returns the cached image for the current size, or starts a background
 * LoadThumbnail_Async and meanwhile returns the image of the previously selected size. The loader
 * reads bytes either from ESDImgProcessor or from AexProcessor, decodes them and stores the image,
 * or null, under that size. Its completion callback raises Thumbnail so bindings read the getter
 * again. ESD items that are not ready yet are refreshed later by clearing the cache, which makes
 * the getter load again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Security.AccessControl;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.ContentBrowser.Extension.ItemInterfaces;
using ContentBroswer.Core;
using ESDImageProcessor;
using AexReader;
using System.Windows.Threading;

namespace Telranix.ContentBrowser.Extension
{
    public class DiskContentItem : ContentItem, IMipmappedThumbnail, IThumbnailItem
    {
        /// <summary>
        /// Passed by ref to ESDImgProcessor.GetThumbnailData, which may assign it;
        /// DownloadImageThreadpool blocks on it, and the completion callback queues that wait only
        /// when it is non-null.
        /// </summary>
        public ManualResetEvent updateEvent;

        #region Public Property
        public bool IsESDVersion { get; set; }
        public bool IsThumbnailReady { get; set; }
        public bool IsBlankTemplate { get; set; }
        #endregion
        
        #region Implementation of ItemSerializable

        /// <summary>
        /// Both size indexes start at the default, so until the size changes the getter's fallback
        /// looks up the same size as the request.
        /// </summary>
        public DiskContentItem()
            : base()
        {
            this.thumbnailSizeIndex = this.lastThumbnailSizeIndex = this.GetDefaultThumbnailSizeIndex();
        }

        public string ContentPath { get; set; }
        public int ContentIndex { get; set; }

        public string AEXPath { get; set; }
        public int AEXIndex { get; set; }

        private bool _isFavorite;
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set
            {
                _isFavorite = value;
                base.RaisePropertyChanged("IsFavorite");
            }
        }


        /// <summary>
        /// Default size index for new items; LibraryImageItem overrides it to return 2.
        /// </summary>
        protected virtual int GetDefaultThumbnailSizeIndex()
        {
            return 0;
        }

        /// <summary>
        /// Target is a Dictionary&lt;int, ImageSource&gt; keyed by size index; because the
        /// reference is weak, every user re-creates an empty dictionary when the target is gone.
        /// </summary>
        protected WeakReference wrDictImageSource;

        private int lastThumbnailSizeIndex;
        private int thumbnailSizeIndex;
        public int ThumbnailSizeIndex
        {
            get { return this.thumbnailSizeIndex; }
            set
            {
                if (this.thumbnailSizeIndex != value)
                {
                    // Keeps the old size so the getter can show it while the new one loads; for
                    // example, going from 0 to 2 sets last to 0, and the getter returns the entry
                    // for 0 until the entry for 2 exists.
                    this.lastThumbnailSizeIndex = this.thumbnailSizeIndex;
                    this.thumbnailSizeIndex = value;
                    // Raises Thumbnail rather than ThumbnailSizeIndex so bindings read the image
                    // for the new size.
                    base.RaisePropertyChanged("Thumbnail");
                }
            }
        }

        public ImageSource Thumbnail
        {
            get
            {
                if (this.wrDictImageSource == null)
                    this.wrDictImageSource = new WeakReference(new Dictionary<int, ImageSource>());

                Dictionary<int, ImageSource> dictImgSrc = null;
                if (!this.wrDictImageSource.IsAlive)
                {
                    dictImgSrc = new Dictionary<int, ImageSource>();
                    this.wrDictImageSource.Target = dictImgSrc;
                }
                else
                {
                    dictImgSrc = this.wrDictImageSource.Target as Dictionary<int, ImageSource>;
                    if (dictImgSrc == null)
                    {
                        dictImgSrc = new Dictionary<int, ImageSource>();
                        this.wrDictImageSource.Target = dictImgSrc;
                    }
                }

                ImageSource imgSrc;
                // The dictionary instance is the lock shared with the background loader and the
                // cache-clearing methods.
                lock (dictImgSrc)
                {
                    // A stored null counts as loaded, so a size that failed or came back empty
                    // returns null without another load until the cache is cleared or collected.
                    if (!dictImgSrc.ContainsKey(this.thumbnailSizeIndex))
                    {
                        LoadThumbnailDelegate theDelegate = new LoadThumbnailDelegate(this.LoadThumbnail_Async);
                        // Runs on a thread-pool thread; each read made while this size is absent
                        // starts another load.
                        theDelegate.BeginInvoke(this.thumbnailSizeIndex, LoadThumbnail_AsyncCompleted, null);

                        if (dictImgSrc.ContainsKey(this.lastThumbnailSizeIndex))
                            imgSrc = dictImgSrc[this.lastThumbnailSizeIndex];
                        else
                            imgSrc = null;
                    }
                    else
                    {
                        imgSrc = dictImgSrc[this.thumbnailSizeIndex];
                    }
                }

                return imgSrc;
            }
        }

        public delegate void LoadThumbnailDelegate(int idx);
        public void LoadThumbnail_Async(int idx)
        {
            try
            {
                Byte[] data = null;
                if (IsESDVersion)
                {
                    Boolean isUpdatingRequired = false;
                    // Drops the archive extension and appends Name as a subfolder: "dir\pack.aex"
                    // with Name "a" becomes "dir\pack." after ChangeExtension, "dir\pack" after
                    // TrimEnd, then "dir\pack\a".
                    string realPath = System.IO.Path.ChangeExtension(this.ContentPath, "").TrimEnd(new[] { '.' }) + "\\" + this.Name;

                    ESDImgProcessor esdProcessor = new ESDImgProcessor();
                    // A true isUpdatingRequired means the image is not available yet; ThumbnailUpdate
                    // is handed over as the callback, and updateEvent may be assigned here.
                    data = esdProcessor.GetThumbnailData(realPath, this.ContentIndex, idx, ref isUpdatingRequired, ref this.updateEvent, ThumbnailUpdate);
                    this.IsThumbnailReady = !isUpdatingRequired;
                }
                else
                {
                    // Archive extraction has no pending state, so the item counts as ready once
                    // this returns.
                    data = AexReader.AexProcessor.ExtractThumbnailData(this.ContentPath, this.ContentIndex, idx);
                    this.IsThumbnailReady = true;
                }

                Dictionary<int, ImageSource> dictImgSrc = null;
                if (this.wrDictImageSource == null)
                    this.wrDictImageSource = new WeakReference(new Dictionary<int, ImageSource>());

                if (!this.wrDictImageSource.IsAlive)
                {
                    dictImgSrc = new Dictionary<int, ImageSource>();
                    this.wrDictImageSource.Target = dictImgSrc;
                }
                else
                {
                    dictImgSrc = this.wrDictImageSource.Target as Dictionary<int, ImageSource>;
                    if (dictImgSrc == null)
                    {
                        dictImgSrc = new Dictionary<int, ImageSource>();
                        this.wrDictImageSource.Target = dictImgSrc;
                    }
                }

                // Null or empty data is stored as a null entry so the size still counts as
                // attempted.
                if (data != null && data.Length > 0)
                {
                    lock (dictImgSrc)
                        dictImgSrc[idx] = GetBitmapFromBytes(data);
                }
                else
                {
                    if (dictImgSrc != null)
                    {
                        lock (dictImgSrc)
                        {
                            if (dictImgSrc != null)
                                dictImgSrc[idx] = null;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // On any failure the size is stored as null so the getter returns null for it
                // instead of the fallback image.
                Dictionary<int, ImageSource> dictImgSrc = null;
                if (this.wrDictImageSource == null)
                    this.wrDictImageSource = new WeakReference(new Dictionary<int, ImageSource>());

                if (!this.wrDictImageSource.IsAlive)
                {
                    dictImgSrc = new Dictionary<int, ImageSource>();
                    this.wrDictImageSource.Target = dictImgSrc;
                }
                else
                {
                    dictImgSrc = this.wrDictImageSource.Target as Dictionary<int, ImageSource>;
                    if (dictImgSrc == null)
                    {
                        dictImgSrc = new Dictionary<int, ImageSource>();
                        this.wrDictImageSource.Target = dictImgSrc;
                    }
                }

                if (dictImgSrc != null)
                {
                    lock (dictImgSrc)
                    {
                        if (dictImgSrc != null)
                            dictImgSrc[idx] = null;
                    }
                }
            }
        }

        private void LoadThumbnail_AsyncCompleted(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            LoadThumbnailDelegate caller = (LoadThumbnailDelegate)result.AsyncDelegate;
            // Completes the BeginInvoke started in the Thumbnail getter.
            caller.EndInvoke(ar);

            // The getter now finds the entry that was just stored and returns it instead of
            // starting a load.
            base.RaisePropertyChanged("Thumbnail");
            if (IsESDVersion)
            {
                if (!IsThumbnailReady)
                {
                    if (this.updateEvent != null)
                    {
                        // An ESD item that is not ready waits on updateEvent in the thread pool,
                        // which clears the cache once signalled.
                        ThreadPool.QueueUserWorkItem(this.DownloadImageThreadpool);
                    }
                }
                else
                {
                    base.RaisePropertyChanged("IsThumbnailReady");
                }
            }
            else
                base.RaisePropertyChanged("IsThumbnailReady");
        }

        /// <summary>
        /// Returns null for null or empty input; Freeze lets the image decoded on a background
        /// thread be used by the UI thread.
        /// </summary>
        protected static BitmapImage GetBitmapFromBytes(byte[] imageData)
        {
            BitmapImage ret = null;

            if (imageData != null && imageData.Length > 0)
            {
                try
                {
                    ret = new BitmapImage();
                    ret.BeginInit();
                    ret.StreamSource = new System.IO.MemoryStream(imageData);
                    ret.EndInit();

                    ret.Freeze();
                }
                catch (Exception)
                {
                    // Bytes that do not decode give no image, as null input does.
                    ret = null;
                }
            }

            return ret;
        }



        #endregion

        /// <summary>
        /// Callback given to the ESD processor; when the item is still not ready it empties every
        /// size in the cache and raises Thumbnail, so the next read loads again.
        /// </summary>
        protected void ThumbnailUpdate()
        {
            if (!IsThumbnailReady)
            {
                try
                {
                    Dictionary<int, ImageSource> dictImgSrc = null;
                    if (this.wrDictImageSource == null)
                        this.wrDictImageSource = new WeakReference(new Dictionary<int, ImageSource>());

                    if (!this.wrDictImageSource.IsAlive)
                    {
                        dictImgSrc = new Dictionary<int, ImageSource>();
                        this.wrDictImageSource.Target = dictImgSrc;
                    }
                    else
                    {
                        dictImgSrc = this.wrDictImageSource.Target as Dictionary<int, ImageSource>;
                        if (dictImgSrc == null)
                        {
                            dictImgSrc = new Dictionary<int, ImageSource>();
                            this.wrDictImageSource.Target = dictImgSrc;
                        }
                    }
                    if (dictImgSrc != null)
                    {
                        lock (dictImgSrc)
                        {
                            if (dictImgSrc != null)
                                dictImgSrc.Clear();
                        }
                    }
                }
                catch (Exception msg)
                {
                    MessageBox.Show(msg.Message);
                }

                finally
                {
                    base.RaisePropertyChanged("Thumbnail");
                }
            }
        }

        /// <summary>
        /// Blocks a pool thread until updateEvent is signalled, then empties the cache; finally
        /// raises Thumbnail even when the wait or clearing throws.
        /// </summary>
        public void DownloadImageThreadpool(object threadContext)
        {
            try
            {
                updateEvent.WaitOne();

                Dictionary<int, ImageSource> dictImgSrc = null;
                if (this.wrDictImageSource == null)
                    this.wrDictImageSource = new WeakReference(new Dictionary<int, ImageSource>());

                if (!this.wrDictImageSource.IsAlive)
                {
                    dictImgSrc = new Dictionary<int, ImageSource>();
                    this.wrDictImageSource.Target = dictImgSrc;
                }
                else
                {
                    dictImgSrc = this.wrDictImageSource.Target as Dictionary<int, ImageSource>;
                    if (dictImgSrc == null)
                    {
                        dictImgSrc = new Dictionary<int, ImageSource>();
                        this.wrDictImageSource.Target = dictImgSrc;
                    }
                }
                if (dictImgSrc != null)
                {
                    lock (dictImgSrc)
                    {
                        if (dictImgSrc != null)
                            dictImgSrc.Clear();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                base.RaisePropertyChanged("Thumbnail");
            }

        }

        /// <summary>
        /// Downloads the current size synchronously; it stores none of the bytes, but on non-empty
        /// data it clears the cache and marks the item ready, so the next getter read runs
        /// LoadThumbnail_Async again. Null or empty data changes nothing.
        /// </summary>
        public void LoadThumbnail()
        {
            try
            {
                var imageProcessor = new ESDImgProcessor();
                string realPath = System.IO.Path.ChangeExtension(this.ContentPath, "").TrimEnd(new[] { '.' }) + "\\" + this.Name;
                var data = imageProcessor.DownloadThumbnailData(realPath, this.ContentIndex, this.thumbnailSizeIndex);
                if (data != null && data.Length > 0)
                {
                    Dictionary<int, ImageSource> dictImgSrc = null;
                    if (this.wrDictImageSource == null)
                        this.wrDictImageSource = new WeakReference(new Dictionary<int, ImageSource>());

                    if (!this.wrDictImageSource.IsAlive)
                    {
                        dictImgSrc = new Dictionary<int, ImageSource>();
                        this.wrDictImageSource.Target = dictImgSrc;
                    }
                    else
                    {
                        dictImgSrc = this.wrDictImageSource.Target as Dictionary<int, ImageSource>;
                        if (dictImgSrc == null)
                        {
                            dictImgSrc = new Dictionary<int, ImageSource>();
                            this.wrDictImageSource.Target = dictImgSrc;
                        }
                    }

                    lock (dictImgSrc)
                    {
                        dictImgSrc.Clear();
                    }

                    IsThumbnailReady = true;
                    base.RaisePropertyChanged("IsThumbnailReady");
                    base.RaisePropertyChanged("Thumbnail");
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }
    }
}
