/*
 * Runs queued actions one after another on a single background thread, and calls the ping callback
 * whenever a pass of that thread finds no work: at once on the first pass if nothing is queued,
 * and afterwards after waiting up to five seconds with no pulse. BeginInvoke appends to a shared
 * list under its lock and pulses it. Run moves the whole list into a local batch and runs that
 * batch outside the lock. Invoke wraps an action so the caller can wait for it and get its
 * exception back. Dispose sets a flag, wakes the thread and joins it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Telranix.MediaExpert.Interop
{
    internal sealed class ActionDispatcher
    {
        /// <summary>
        /// Set once by Dispose. It is read outside the lock as a quick check and read again under
        /// the lock before anything is added or run.
        /// </summary>
        private bool _isDisposed;
        private readonly Action _pingCallback;
        /// <summary>
        /// Shared between callers and the dispatcher thread. It is also the monitor that Run waits
        /// on and that BeginInvoke and Dispose pulse.
        /// </summary>
        private readonly List<Action> _queue;
        /// <summary>
        /// Dispose sets this to null under the queue lock, and Invoke treats null as disposed.
        /// </summary>
        private Thread _thread;

        internal ActionDispatcher(Action pingCallback)
        {
            _pingCallback = pingCallback;
            _queue = new List<Action>();
            // A background thread does not keep the process alive on its own.
            _thread = new Thread(Run)
            {
                IsBackground = true,
                Name = "MessageDispatcher",
                Priority = ThreadPriority.BelowNormal
            };
            _thread.Start();
        }

        public void BeginInvoke(Action action)
        {
            if (_isDisposed)
            {
                return;
            }
            lock (_queue)
            {
                // This is checked again under the lock because Dispose may set the flag between
                // the check above and taking the lock.
                if (!_isDisposed)
                {
                    _queue.Add(action);
                    // The pulse ends Run's timed wait early, so the action starts at once rather
                    // than after up to five seconds.
                    Monitor.Pulse(_queue);
                }
            }
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            // The flag is set before taking the lock, so BeginInvoke stops queueing even while
            // Dispose waits for the lock.
            _isDisposed = true;
            Thread thread;
            lock (_queue)
            {
                thread = _thread;
                if (thread == null)
                {
                    return;
                }
                // Once this is null, later Invoke calls throw ObjectDisposedException before
                // queueing anything.
                _thread = null;
                Monitor.Pulse(_queue);
            }
            // The join happens outside the lock, because Run must get the lock back when it
            // returns from Monitor.Wait before it can see the flag and exit.
            thread.Join();
        }

        /// <summary>
        /// Blocks until the action has run on the dispatcher thread. The caller holds the lock on the
        /// invocation while queueing, and Wait releases it, so the pulse cannot arrive before the wait.
        /// Once the dispatcher is disposed, an action that it has not run throws
        /// ObjectDisposedException. Calling this from the dispatcher thread itself would deadlock.
        /// </summary>
        public void Invoke(Action action)
        {
            Exception exception = null;
            bool done = false;
            Thread thread = _thread;
            Action invocation = null;
            // The lambda is declared first and assigned afterwards, so it can lock and pulse on
            // its own delegate object.
            invocation = () =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // The exception is kept here and rethrown on the calling thread after the
                    // wait.
                    exception = ex;
                }
                // done is set under the same lock the caller waits on, so the caller's check of
                // done and its Wait cannot miss this pulse.
                lock (invocation)
                {
                    done = true;
                    Monitor.Pulse(invocation);
                }
            };
            lock (invocation)
            {
                if (thread == null)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                BeginInvoke(invocation);
                while (!done)
                {
                    // An example: Dispose runs while this action is still queued, and Run returns
                    // without running it. The one-second Wait then times out, IsAlive is false,
                    // and the caller gets ObjectDisposedException instead of blocking forever.
                    if (!Monitor.Wait(invocation, 1000) && !done && !thread.IsAlive)
                    {
                        throw new ObjectDisposedException(GetType().Name);
                    }
                }
            }
            if (exception != null)
            {
                throw exception;
            }
        }

        private void Run()
        {
            // The local batch is reused on every pass, so callers can keep queueing while the
            // batch runs outside the lock.
            List<Action> list = new List<Action>();
            // The first pass skips the wait, so the ping runs right after start if nothing is
            // queued.
            bool firstPass = true;
            while (!_isDisposed)
            {
                lock (_queue)
                {
                    if (_isDisposed)
                    {
                        break;
                    }
                    if (_queue.Count == 0 && !firstPass)
                    {
                        // Waiting releases the queue lock. A pulse from BeginInvoke or Dispose, or
                        // the five-second timeout, ends the wait.
                        Monitor.Wait(_queue, 5000);
                    }
                    if (_isDisposed)
                    {
                        break;
                    }
                    if (_queue.Count != 0)
                    {
                        list.AddRange(_queue);
                        _queue.Clear();
                    }
                }
                firstPass = false;
                if (list.Count == 0)
                {
                    if (_isDisposed)
                    {
                        return;
                    }
                    // The ping runs on this thread, so it never overlaps a queued action.
                    _pingCallback();
                }
                else
                {
                    foreach (Action action in list)
                    {
                        // Actions left after disposal are dropped; Invoke callers waiting on them
                        // see the thread end. A failing action is dropped and the thread goes on.
                        if (_isDisposed)
                        {
                            return;
                        }
                        try
                        {
                            action();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // The batch is cleared so that its actions are not run again on the next pass.
                    list.Clear();
                }
            }
        }
    }
}
