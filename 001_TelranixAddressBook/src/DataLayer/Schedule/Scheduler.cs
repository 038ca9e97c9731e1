/*
 * Runs timed tasks gathered from task providers. A thread-pool timer looks every five seconds for
 * tasks whose trigger time has come and starts each one asynchronously. A separate thread waits on
 * four named Win32 events; on database change, midnight or a system time change it pauses the
 * timer and has every provider resynchronize the shared task lists. Every method that takes both
 * list locks takes the running list first and the task list second. The end-schedule event ends
 * the waiting thread, which then releases its handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.DataLayer.Schedule
{
    public class Scheduler
    {
        private MidnightTimer _midnightTimer = null;
        /// <summary>
        /// Database changed event, triggered by Database creator/modifier
        /// </summary>
        public const string NOVEL_DATABASE_CHANGED_EVENT = "NovelDatabaseChanged";
        /// <summary>
        /// Midnight Reached event, triggered by midnight timer
        /// </summary>
        private const string NOVEL_MIDNIGHT_REACHED_EVENT = "NovelMidnightReached";
        /// <summary>
        /// Systime changed event, triggered by Windows SystemEvents
        /// </summary>
        private const string NOVEL_SYSTIME_CHANGED_EVENT = "NovelSystimeChanged";
        /// <summary>
        /// End schedule event
        /// </summary>
        public const string NOVEL_END_SCHEDULE_EVENT = "NovelEndSchedule";

        /// <summary>
        /// Task providers
        /// </summary>
        private List<ITaskProvider> _taskProviders = new List<ITaskProvider>();
        public List<ITaskProvider> TaskProviders
        {
            get { return _taskProviders; }
            set { _taskProviders = value; }
        }

        /// <summary>
        /// Copies each provider into the provider list and appends its current tasks to the task
        /// list; the list passed in is not kept.
        /// </summary>
        public Scheduler(List<ITaskProvider> providers)
        { 
            // collect tasks
            foreach (ITaskProvider provider in providers)
            {
                _taskProviders.Add(provider);

                _tasks.AddRange(provider.Tasks);
            }
        }

        private List<ITask> _tasks = new List<ITask>();
        private List<ITask> _runningTasks = new List<ITask>();

        private Timer _timer = null;

        public void Run()
        {
            // every 5 seconds
            TimerCallback timerCallback = new TimerCallback(CheckTasks);
            // A due time of 0 runs the first check at once; CheckTasks ignores the state argument.
            _timer = new Timer(timerCallback, this, 0, 5000);

            // The events are created on this new foreground thread, so the process stays alive
            // until end-schedule is signalled, and signals raised before creation find no event to
            // open.
            Thread thread = new Thread(new ThreadStart(this.SynchronizeTasksThread));
            thread.Start();
        }

        /// <summary>
        /// Stop disables the timer; Resume restarts it with an immediate check.
        /// </summary>
        private void Stop() { _timer.Change(Timeout.Infinite, Timeout.Infinite); }
        /// <summary>
        /// Same 5000 ms period as Run, with due time 0 so a check follows each resynchronization at
        /// once.
        /// </summary>
        private void Resume() { _timer.Change(0, 5000); }

        private void SynchronizeTasksThread()
        {
            // 0: Database changed event
            // 1: Midnight Reached
            // 2: System Time Changed
            // 3: End Schedule
            IntPtr[] waitEvents = new IntPtr[4];

            // Auto-reset and initially unsignalled, so each SetEvent wakes the wait once and then
            // clears itself.
            waitEvents[0] = Win32APIs.CreateEvent(IntPtr.Zero, false, false, NOVEL_DATABASE_CHANGED_EVENT);
            ErrorAssert.IsTrue(waitEvents[0] != IntPtr.Zero, "Create Event Failed");
            waitEvents[1] = Win32APIs.CreateEvent(IntPtr.Zero, false, false, NOVEL_MIDNIGHT_REACHED_EVENT);
            ErrorAssert.IsTrue(waitEvents[1] != IntPtr.Zero, "Create Event Failed");
            waitEvents[2] = Win32APIs.CreateEvent(IntPtr.Zero, false, false, NOVEL_SYSTIME_CHANGED_EVENT);
            ErrorAssert.IsTrue(waitEvents[2] != IntPtr.Zero, "Create Event Failed");
            waitEvents[3] = Win32APIs.CreateEvent(IntPtr.Zero, false, false, NOVEL_END_SCHEDULE_EVENT);
            ErrorAssert.IsTrue(waitEvents[3] != IntPtr.Zero, "Create Event Failed");

            // setup timers
            _midnightTimer = new MidnightTimer();
            _midnightTimer.TimeReached += 
                new TimeReachedEventHandler(MidnightTimer_TimeReached);
            _midnightTimer.Start();

            EventHandler timeChange = new EventHandler(SystemEvents_TimeChanged);
            SystemEvents.TimeChanged += timeChange;

            while (true)
            {
                // With wait-all false, the result is the index, 0 to 3, of the event that woke the
                // wait; 3 or any other value, such as a failure code, ends the loop.
                uint value = Win32APIs.WaitForMultipleObjects((uint)waitEvents.Length, waitEvents, false, Win32APIs.INFINITE);

                if (0 == value || 1 == value || 2 == value)
                {
                    // DataBase changed event signaled, Midnight reached, sys-time changed

                    // stop scheduler
                    Stop();

                    // The timer is paused and the locks are taken in the same order as in
                    // CheckTasks and OnTaskComplete, so providers change the lists only while no
                    // check or removal is running.
                    lock (_runningTasks)
                    {
                        lock (_tasks)
                        {
                            // synchronize tasks of each event provider
                            foreach (ITaskProvider provider in this.TaskProviders)
                                provider.SynchronizeTasks(_tasks, _runningTasks);
                        }
                    }

                    // resume scheduler
                    Resume();
                }
                else
                {
                    break;
                }
            }

            // Shutdown undoes setup: timer paused, time-change handler removed, midnight timer
            // stopped, then all four event handles closed.
            Stop();

            SystemEvents.TimeChanged -= timeChange;
            
            _midnightTimer.Stop();

            Win32APIs.CloseHandle(waitEvents[0]);
            Win32APIs.CloseHandle(waitEvents[1]);
            Win32APIs.CloseHandle(waitEvents[2]);
            Win32APIs.CloseHandle(waitEvents[3]);
        }

        private void MidnightTimer_TimeReached(DateTime Time)
        {
            // Opens the event by name because the wait array belongs to the other thread; if the
            // open fails, the signal is dropped.
            IntPtr midnightEvent = Win32APIs.OpenEvent(Win32APIs.EVENT_ALL_ACCESS, false, NOVEL_MIDNIGHT_REACHED_EVENT);
            if (IntPtr.Zero != midnightEvent) 
            {
                Win32APIs.SetEvent(midnightEvent);
                Win32APIs.CloseHandle(midnightEvent);
            }
        }

        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            IntPtr systimeEvent = Win32APIs.OpenEvent(Win32APIs.EVENT_ALL_ACCESS, false, NOVEL_SYSTIME_CHANGED_EVENT);
            if (IntPtr.Zero != systimeEvent) 
            {
                Win32APIs.SetEvent(systimeEvent);
                Win32APIs.CloseHandle(systimeEvent);
            }

            // restart midnight timer
            _midnightTimer.Stop();
            _midnightTimer.Start();
        }

        /// <summary>
        /// Run tasks whose time has arrived
        /// </summary>
        [STAThread]
        private void CheckTasks(Object state)
        {
            lock (_runningTasks)
            {
                lock (_tasks)
                {
                    foreach (ITask task in _tasks)
                    {
                        DateTime dateTime = DateTime.Now;

                        // Truncates the current time to the whole minute. Example: a trigger at
                        // 10:30:40 fails the 10:30:55 check (present is 10:30:00) and is first due
                        // at a check after 10:31:00.
                        DateTime present = new DateTime(
                            dateTime.Year,
                            dateTime.Month,
                            dateTime.Day,
                            dateTime.Hour,
                            dateTime.Minute,
                            0);

                        if (task.Trigger.OcurrsWhen <= present)
                        {
                            DispatchTask(task);   // dispatch
                            // Dispatch happens on every check that finds the task due; this test
                            // only keeps the running list free of duplicates.
                            if (!_runningTasks.Contains(task))
                            {
                                _runningTasks.Add(task);
                            }
                        }
                    }
                }
            }
        }

        private bool IsTaskRunning(ITask task)
        {
            return _runningTasks.Contains(task);
        }

        private delegate bool DoSilentTaskDelegate();
        /// <summary>
        /// Called when a silent task's DoSilent finishes. The delegate arrives as the async state,
        /// EndInvoke collects its result, and the task is recovered as the delegate's target
        /// because the delegate was bound to task.DoSilent.
        /// </summary>
        private void OnTaskAsyncComplete(IAsyncResult ar)
        {
            DoSilentTaskDelegate deleg = (DoSilentTaskDelegate)ar.AsyncState;

            // End invocation
            bool success = deleg.EndInvoke(ar);

            ITask task = deleg.Target as ITask;

            OnTaskComplete(task, true);
        }

        public delegate void UserInteractiveTaskCompleteDelegate(ITask task, bool success);
        private delegate bool DoUserInteractiveTaskDelegate(UserInteractiveTaskCompleteDelegate deleg);

        /// <summary>
        /// Reached from OnTaskAsyncComplete for silent tasks and handed to DoInteractively for
        /// interactive ones. A task with no next time leaves the task list, and every completed
        /// task leaves the running list.
        /// </summary>
        private void OnTaskComplete(ITask completedTask, bool success)
        {
            completedTask.OnTaskComplete();

            lock (_runningTasks)
            {
                lock (_tasks)
                {
                    if (!completedTask.HasNextTime)    // finished tasks
                    {
                        _tasks.Remove(completedTask);
                    }

                    _runningTasks.Remove(completedTask);
                }
            }
        }

        private void DispatchTask(ITask task)
        {
            if (task.IsUserInteractiveDo)
            {
                DoUserInteractiveTaskDelegate deleg = 
                    new DoUserInteractiveTaskDelegate(task.DoInteractively);

                // OnTaskComplete is passed to DoInteractively as its callback, so the task decides
                // when completion is reported; nothing here waits on the async result.
                deleg.BeginInvoke(
                        new UserInteractiveTaskCompleteDelegate(OnTaskComplete),
                        null, null);
            }
            else
            {
                DoSilentTaskDelegate deleg = 
                    new DoSilentTaskDelegate(task.DoSilent);

                // The delegate itself is passed as the async state so OnTaskAsyncComplete can call
                // EndInvoke on it.
                deleg.BeginInvoke(new AsyncCallback(OnTaskAsyncComplete), deleg);
            }
        }
    }
}
