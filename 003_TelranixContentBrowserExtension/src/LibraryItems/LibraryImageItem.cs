/*
 * Gives an archive-backed content item thumbnails that load in the background and are cached by
 * size index. Reading Thumbnail starts a pool-thread load through
 * LoadThumbnailDelegate.BeginInvoke when the current size has no entry yet. The completion
 * callback raises a Thumbnail change so bindings read the filled cache again. In the ESD path the
 * loaded data can be marked as still needing an update. In that case ThumbnailUpdate, or a pool
 * thread waiting on updateEvent, clears the cache and raises the change again, so the next read
 * reloads. Every access to the cache is made under a lock on the dictionary itself.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.Remoting.Messaging;

using ContentBroswer.Core;

using ContentBroswer.Core.Utils;
using System.Windows;
using Telranix.ContentBrowser.Extension.ItemInterfaces;
using AexReader;
using ESDImageProcessor;


namespace Telranix.ContentBrowser.Extension.LibraryItems
{
    public class LibraryImageItem : ContentItem, IMipmappedThumbnail
    {
        /// <summary>
        /// Its signature matches LoadThumbnail_Async, so the loader can run asynchronously through
        /// BeginInvoke and be finished with EndInvoke in the completion callback.
        /// </summary>
        public delegate void LoadThumbnailDelegate(int idx);

        public bool IsESDVersion { get; set; }

        /// <summary>
        /// Stays false in the ESD path while the loaded data still awaits an update; that value
        /// decides whether the completion callback schedules a reload.
        /// </summary>
        public bool IsThumbnailReady { get; set; }
        
        public string ContentPath { get; set; }

        /// <summary>
        /// Gets or sets the content index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int ContentIndex { get; set; }

        /// <summary>
        /// Gets or sets the archive path.
        /// </summary>
        /// <value>
        /// The archive path.
        /// </value>
        public string AEXPath { get; set; }

        /// <summary>
        /// Gets or sets the archive index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int AEXIndex { get; set; }


        /// <summary>
        /// <see cref="IMipmappedThumbnail"/>
        /// </summary>
        public int ThumbnailSizeIndex
        {
            get
            {
                return thumbnailSizeIndex;
            }
            set
            {
            }
        }

        int thumbnailSizeIndex = 2;

        private int lastThumbnailSizeIndex;

        /// <summary>
        /// Passed by ref to the ESD processor; DownloadImageThreadpool blocks on it before clearing
        /// the cache.
        /// </summary>
        public ManualResetEvent updateEvent;

        /// <summary>
        /// Maps a size index to its image; a null value records a finished load with no image, and
        /// because the key then exists the getter returns null without loading again until
        /// ClearThumbnails.
        /// </summary>
        protected Dictionary<int, ImageSource> dictImageSource = null;
        public ImageSource Thumbnail
        {
            get
            {
                if (this.dictImageSource == null)
                {
                    this.dictImageSource = new Dictionary<int, ImageSource>();
                }
                lock (this.dictImageSource)
                {
                    if (!this.dictImageSource.ContainsKey(this.thumbnailSizeIndex))
                    {
                        LoadThumbnailDelegate d = new LoadThumbnailDelegate(LoadThumbnail_Async);
                        d.BeginInvoke(thumbnailSizeIndex,
                                      new AsyncCallback(LoadThumbnail_AsyncCompleted),
                                      null);
                        // While the load runs the getter returns at once, giving the image cached
                        // for lastThumbnailSizeIndex or null, and relies on the later change
                        // notification.
                        return this.dictImageSource.ContainsKey(this.lastThumbnailSizeIndex) ? this.dictImageSource[this.lastThumbnailSizeIndex] : null;
                    }
                    return dictImageSource[thumbnailSizeIndex];
                }
            }
        }



        /// <summary>
        /// Emptying the cache makes the next Thumbnail read start a fresh load for the current
        /// size.
        /// </summary>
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
            
        ////////////////////////////////////////////////////////////////////////////////////////////////
        // LIBRARY THUMBNAIL
        ////////////////////////////////////////////////////////////////////////////////////////////////
        public void LoadThumbnail_Async(int idx)
        {
            if (IsESDVersion)
            {
                bool isUpdatingRequired = false;
                byte[] data = null;

                ESDImgProcessor imgESD = new ESDImgProcessor();

                // ThumbnailUpdate is handed over as a callback, and the ref arguments report
                // whether this data is provisional and the event that signals newer data.
                data = imgESD.GetThumbnailData(AEXPath, AEXIndex, idx, ref isUpdatingRequired, ref updateEvent, ThumbnailUpdate);

                if (data != null && data.Length > 0)
                {
                    // Readiness is set before the image is stored so the completion callback sees
                    // it; empty data is cached as null in the else branch.
                    IsThumbnailReady = !isUpdatingRequired;
                    lock (dictImageSource)
                    {
                        dictImageSource[idx] = GetBitmapFromBytes(data);
                    }
                }
                else
                {
                    IsThumbnailReady = !isUpdatingRequired;
                    lock (dictImageSource)
                    {
                        dictImageSource[idx] = null;
                    }
                }
            }
            else
            {
                // The non-ESD path has no update step, so its result is always treated as final.
                byte[] data = AexProcessor.ExtractThumbnailData(AEXPath, this.AEXIndex,idx);
                lock (dictImageSource)
                {
                    IsThumbnailReady = true;
                    dictImageSource[idx] = GetBitmapFromBytes(data);
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. EndInvoke rethrows any exception from the loader and releases the
        /// async call; a failed load is dropped with no change raised.
        /// </summary>
        void LoadThumbnail_AsyncCompleted(IAsyncResult ar)
        {
            AsyncResult result = (AsyncResult)ar;
            LoadThumbnailDelegate caller = (LoadThumbnailDelegate)result.AsyncDelegate;
            try
            {
                caller.EndInvoke(ar);
            }
            catch (Exception)
            {
                return;
            }

            // Raised whether or not the image is final, so the UI shows provisional ESD data too.
            RaisePropertyChanged("Thumbnail");

            if (IsESDVersion)
            {
                // A provisional result queues a worker that waits for the update and then reloads;
                // without an event nothing is queued.
                if (!IsThumbnailReady)
                {
                    if (updateEvent != null)
                        ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadImageThreadpool));
                    return;
                }
                else
                    RaisePropertyChanged("IsThumbnailReady");
            }
            else
                RaisePropertyChanged("IsThumbnailReady");
        }

        /// <summary>
        /// Given to the ESD processor as a callback; finally ensures the change is raised even if
        /// clearing throws.
        /// </summary>
        protected void ThumbnailUpdate()
        {
            if (IsThumbnailReady == false)
            {
                try
                {
                    ClearThumbnails(); // clear to allow reload
                }
                finally
                {
                    RaisePropertyChanged("Thumbnail");
                }
            }
        }

        public void DownloadImageThreadpool(object threadContext)
        {
            // Blocks a pool thread until the update is signalled, then clears the cache so
            // bindings reload.
            updateEvent.WaitOne();
            try
            {
                ClearThumbnails(); // clear to allow reload
            }
            finally
            {
                RaisePropertyChanged("Thumbnail");
            }
        }
    }
}
