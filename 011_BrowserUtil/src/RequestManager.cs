/*
 * Feeds thumbnail downloads from a capped request stack into a download pool through a background
 * pump loop. Callers push thumbnails with AddRequests. The pump runs once every PumpFrequency
 * milliseconds: it takes a processor from the pool, pops up to NumberOfItemsPerRequest items and
 * queues them on that processor. Nothing is dispatched until StartPumpRequest sets the event the
 * loop blocks on, and StopPumpRequest drops pending requests and blocks the loop again. Items that
 * were once handed out are remembered, so items that keep failing can be filtered out later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;

namespace BrowserUtil
{
    public class RequestManager
    {        
        private BackgroundWorker _pumpthread = new BackgroundWorker();
        private RequestStack     _stack = new RequestStack();        
        /// <summary>
        /// Gate for the pump loop. While it is reset, the loop blocks in WaitOne; while it is set,
        /// the loop runs every cycle.
        /// </summary>
        private ManualResetEvent _signal = new ManualResetEvent(false);
        /// <summary>
        /// Every item the pump has handed to a processor. The pump thread and AddRequests both use
        /// it, so each use takes its lock.
        /// </summary>
        private HashSet<IDownloadableThumbnail> _requestedItems = new HashSet<IDownloadableThumbnail>();

        private IThumbnailProcessorFactory _processorFactory = null;
        private DownloadThreadPool         _threadPool = new DownloadThreadPool();

        // data property
        public int MaxConcurrentDownloadProcessor
        {
            get
            {
                return _threadPool.MaxConcurrentDownloadProcessor;
            }
            set
            {
                _threadPool.MaxConcurrentDownloadProcessor = value;
            }
        }

        public int PumpFrequency { get; set; }

        public int NumberOfItemsPerRequest { get; set; }

        public int MaxLengthOfQueue
        {
            get
            {
                return _stack.MaxLengthOfQueue;
            }
            set
            {
                _stack.MaxLengthOfQueue = value;
            }
        }

        // member data   
        private int MaxFailedCount = 5;

        public RequestManager(IThumbnailProcessorFactory factory)
        {
            _processorFactory = factory;

            _pumpthread.WorkerSupportsCancellation = true;
            _pumpthread.DoWork += new DoWorkEventHandler(_pumpthread_DoWork);

            SetDefaultProfile();
        }

        /// <summary>
        /// Defaults are 5 processors, a 400 ms pump cycle, 4 items per batch and a queue of 100.
        /// </summary>
        private void SetDefaultProfile()
        {
            MaxConcurrentDownloadProcessor = 5;
            PumpFrequency = 400;
            NumberOfItemsPerRequest = 4;
            MaxLengthOfQueue = 100;
        }

        /// <summary>
        /// Clearing first means a restart discards stale requests. The worker is started only while
        /// it is not busy, so later calls only reopen the gate.
        /// </summary>
        public void StartPumpRequest()
        {
            StopPumpRequest();

            if (!_pumpthread.IsBusy)
            {
                _pumpthread.RunWorkerAsync();
            }
            _signal.Set();
        }

        public void StopPumpRequest()
        {            
            _stack.Clear();
            _signal.Reset();
        }

        public void AddRequests(List<IDownloadableThumbnail> items)
        {
            if (_pumpthread.CancellationPending) 
            { // we do not take any requests if cancel requests is pending
                return;
            }

            foreach (IDownloadableThumbnail item in items)
            {
                if (item.IsThumbnailCached || item.IsDownloading)
                {
                    continue;
                }

                // The pump thread adds to the set, so it is read under its lock.
                bool requestedBefore;
                lock (_requestedItems)
                    requestedBefore = _requestedItems.Contains(item);
                if (requestedBefore && (item.FailedCount >= MaxFailedCount))
                {// we have tried too many times and failed for this one
                    continue;
                }

                // Push moves an item that is already queued to the top rather than adding it
                // twice, so the most recently requested thumbnails are fetched first.
                _stack.Push(item);
            }
        }

        void _pumpthread_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!_pumpthread.CancellationPending)
            {
                // To disable download laterly
                _signal.WaitOne();

                // When allocation yields null, nothing is popped in this cycle and the loop only
                // sleeps.
                IThumbnailProcessor processor = _threadPool.AllocateDownloadProcessor(_processorFactory);
                if (processor != null)
                {
                    List<IDownloadableThumbnail> items = _stack.Pop(NumberOfItemsPerRequest);
                    if (items != null)
                    {
                        foreach (IDownloadableThumbnail item in items)
                        {
                            lock (_requestedItems)
                                _requestedItems.Add(item);
                        }
                        _threadPool.QueueDownload(processor, items);
                    }
                    else
                    {
                        // There is nothing to download, so the processor goes back to the pool
                        // instead of staying allocated.
                        _threadPool.RecycleDownloadProcessor(processor);
                    }
                }

                // The loop sleeps even after handing out work, so at most one batch is dispatched
                // every PumpFrequency milliseconds.
                Thread.Sleep(PumpFrequency);
            }
        }
    }
}
