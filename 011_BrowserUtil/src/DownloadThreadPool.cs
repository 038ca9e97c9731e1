/*
 * Hands out a bounded set of thumbnail processors and runs them on thread-pool threads.
 * AllocateDownloadProcessor creates processors until the pool reaches
 * MaxConcurrentDownloadProcessor, then reuses one whose Allocated flag is false, and returns null
 * when none is free or completion port threads are scarce. QueueDownload passes a processor and
 * its item list to a worker, which runs Process and clears Allocated afterwards. The list is
 * locked while allocating, but recycling writes the flag without the lock.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;

using System.Diagnostics;


namespace BrowserUtil
{
    class DownloadThreadPool
    {
        int _maxConcurrentDownloadProcessor;
        public int MaxConcurrentDownloadProcessor
        {
            get { return _maxConcurrentDownloadProcessor; }
            set { _maxConcurrentDownloadProcessor = value; }
        }

        List<IThumbnailProcessor> _pool = new List<IThumbnailProcessor>();

        public IThumbnailProcessor AllocateDownloadProcessor(IThumbnailProcessorFactory factory)
        {
            int workerThreads, completionPortThreads;
            ThreadPool.GetAvailableThreads(out workerThreads, out completionPortThreads);
            IThumbnailProcessor ret = null;
            // Allocation is refused, returning null, unless at least two completion port threads
            // are available.
            if (completionPortThreads > 1)
            {
                lock (_pool)
                {
                    if (_pool.Count < MaxConcurrentDownloadProcessor)
                    {
                        ret = factory.CreateProcessor();
                        ret.Allocated = true;
                        _pool.Add(ret);
                    }
                    else if (_pool.Count == MaxConcurrentDownloadProcessor)
                    {
                        // Linear scan takes the first idle processor; if every one is busy, ret
                        // stays null.
                        for (int i = 0; i < _pool.Count; i++)
                        {
                            if (!_pool[i].Allocated)
                            {
                                ret = _pool[i];
                                ret.Allocated = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Reached only after the limit is lowered below the pool size: the excess
                        // is trimmed from the end and this call returns null. Example: limit 3
                        // with 5 pooled removes indices 3 and 4.
                        _pool.RemoveRange(MaxConcurrentDownloadProcessor, _pool.Count - MaxConcurrentDownloadProcessor);
                    }
                }
            }
            return ret;
        }

        public void RecycleDownloadProcessor(IThumbnailProcessor processor)
        {
            processor.Allocated = false;
        }

        public void QueueDownload(IThumbnailProcessor processor, List<IDownloadableThumbnail> items)
        {
            // A null processor, as a failed allocation returns, means the items are silently not
            // queued.
            if (processor != null)
            {
                ThreadProcParameter param = new ThreadProcParameter();
                param.Processor = processor;
                param.Items = items;
                ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadThreadProc), param);
            }
        }

        private void DownloadThreadProc(object state)
        {
            ThreadProcParameter param = state as ThreadProcParameter;
            // With nothing to download the processor goes straight back to the pool.
            if (param.Items == null || param.Items.Count == 0 || param.Processor == null)
            {
                if (param.Processor != null)
                    RecycleDownloadProcessor(param.Processor);
                return;
            }
            try
            {
                param.Processor.Process(param.Items);
            }
            catch
            {
                Debug.WriteLine("+++ Download processor crashed");
            }
            finally
            {
                // Runs whether Process returns or throws, so a failing processor becomes reusable;
                // the exception itself only reaches debug output.
                RecycleDownloadProcessor(param.Processor);
            }
        }

        private class ThreadProcParameter
        {
            public IThumbnailProcessor Processor;
            public List<IDownloadableThumbnail> Items;
        }
    }
}
