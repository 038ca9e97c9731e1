/*
 * Starts the reminder process as a single instance, applies a startup UI culture and string table,
 * opens the address-book database, and runs a scheduler fed by one ReminderTaskProvider. It then
 * keeps the WPF dispatcher alive until a named terminate event is signalled. The provider turns
 * reminder events due up to today into ReminderTask objects and reconciles them with the
 * scheduler's lists, replacing changed tasks and retiring removed ones. When a task comes due, it
 * is marshalled onto the dispatcher thread, where it builds its message and joins the shared
 * NotifyWindow. After the user acts, OnTaskComplete advances the stored trigger or deletes the
 * event.
 */
using System.Windows;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Telranix.AddressBook;
using Telranix.AddressBook.DataLayer.Schedule;
using Telranix.AddressBook.DataLayer.BusinessObject;
using Telranix.AddressBook.DataLayer;
using Telranix.AddressBook.DataLayer.DataObject;
using Telranix.AddressBook.CommonUtil;
namespace Telranix.ReminderApp
{
    /// <summary>
    /// The WPF Application of this process: one instance is created in the static field and reached
    /// through Instance for Run, Dispatcher and shutdown.
    /// </summary>
    class ReminderController : Application
    {

        private static ReminderController _controller = new ReminderController();        
        /// <summary>
        /// The first command-line argument, exposed as CoAppID; empty when no argument is given.
        /// </summary>
        private static string _CoAppID = "";

        ///////////////////////////////////////////////
        // Public Methods And Attributes
        public static string CoAppID { get { return _CoAppID; } }
        [STAThread()]
        public static void Main(string[] args)
        {
            // Single instance checking
            // If the named event already exists, another copy is running and this one exits. This
            // copy creates the event further down and holds it until Run returns.
            IntPtr hEvent = AddressBook.CommonUtil.Win32APIs.OpenEvent(AddressBook.CommonUtil.Win32APIs.EVENT_ALL_ACCESS, false, AddressBookCore.REMINDER_APP_EVENT_NAME);
            if (IntPtr.Zero != hEvent)
            {
                AddressBook.CommonUtil.Win32APIs.CloseHandle(hEvent);
                hEvent = IntPtr.Zero;
                return;
            }

            // get comand line parameter
            string parameter = "";
            if (args.Length > 0) parameter = args[0];
            // Reads a startup culture setting keyed by the argument. Only a string-typed setting
            // changes the UI culture, and any exception, such as an unknown culture name, is
            // dropped so startup goes on with the default culture.
            try
            {
                AddressBook.ExternalSettingType type = AddressBook.ExternalSettingType.Undefined;
                object value;
                if (AddressBook.ExternalSettingManager.Get(parameter, AddressBook.ExternalSettingManager.StartupCultureKey, out type, out value)
                    && AddressBook.ExternalSettingType.String == type)
                {
                    string uiCulture = value as string;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(uiCulture);
                }
            }
            catch (Exception)
            {
            }
            _CoAppID = parameter;            
            // merge string resource
            System.Windows.Controls.Page resourcePage= (System.Windows.Controls.Page)
                LoadComponent(new System.Uri("/StringTable.xaml", System.UriKind.Relative));
            // merge into source
            Current.Resources.MergedDictionaries.Add(resourcePage.Resources);
            // create event for single instance
            hEvent = AddressBook.CommonUtil.Win32APIs.CreateEvent(IntPtr.Zero, false, false, AddressBookCore.REMINDER_APP_EVENT_NAME);
            string errMsg = string.Format("CreateEvent fails, name={0}", AddressBookCore.REMINDER_APP_EVENT_NAME);
            // If the event cannot be created, startup ends with an exception before the database
            // or scheduler is touched.
            if (IntPtr.Zero == hEvent)  throw new Exception(errMsg);

            // scheduler
            string dbPath = AddressBook.DataLayer.Configuration.AddressBookDBFilePath;
            // The database folder is created when absent, before the database object is built from
            // the file name.
            if (!Directory.Exists(dbPath)) Directory.CreateDirectory(dbPath);
            string dbFileName = AddressBook.DataLayer.Configuration.AddressBookDBFileName;
            AddressBook.DataLayer.Db db = new AddressBook.DataLayer.Db(new AddressBook.DataLayer.SqlCeDbImp(new AddressBook.DataLayer.SqlCeDbImp.ConnectionInfo(dbFileName, "")));        
            // The data layer is set up before the scheduler that queries reminders is created.
            DataObjectManager.Initialize(db);

            List<ITaskProvider> tp= new List<ITaskProvider>();
            tp.Add(new ReminderTaskProvider());                           
            // The scheduler gets a single provider, so every task it holds comes from
            // ReminderTaskProvider.
            Scheduler scheduler = new Scheduler(tp);
            scheduler.Run();
                                    
            // Don't exit when the last window closes -- we can be around when the
            // last window closes, because the Tasktray icon will close
            // when it is still running
            Instance.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            System.Threading.Thread.CurrentThread.Name = "MainThread";
            // A separate thread waits on the terminate event, leaving this thread free to run the
            // dispatcher loop below.
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(WaitForTerminationThread));
            thread.Start();
            // Blocks until the dispatcher shuts down. Only then is the single-instance event
            // handle closed, so a new copy can start.
            Instance.Run();
            AddressBook.CommonUtil.Win32APIs.CloseHandle(hEvent);
            hEvent = IntPtr.Zero;
        }
        public static ReminderController Instance
        {
            get { return _controller; }            
        }        
        ////////////////////////////////////////////////
        // Private Methods
        private static void WaitForTerminationThread()
        {
            // CreateEvent with an existing name opens that event, and a SetEvent on this name from
            // any process ends the wait below.
            IntPtr hEvent = AddressBook.CommonUtil.Win32APIs.CreateEvent(IntPtr.Zero, false, false, AddressBookCore.REMINDER_APP_TERMINATE);
            if (IntPtr.Zero == hEvent) throw new Exception("Create Event Failed");
            // The wait has no timeout.
            AddressBook.CommonUtil.Win32APIs.WaitForSingleObject(hEvent, AddressBook.CommonUtil.Win32APIs.INFINITE);
            AddressBook.CommonUtil.Win32APIs.CloseHandle(hEvent);            
            
            // After the terminate signal, this sets the named end event on the scheduler side.
            // When no such event exists, OpenEvent returns zero and the step is skipped.
            IntPtr hEventScheduleProcess = AddressBook.CommonUtil.Win32APIs.OpenEvent(AddressBook.CommonUtil.Win32APIs.EVENT_ALL_ACCESS, false, Scheduler.NOVEL_END_SCHEDULE_EVENT);
            if (hEventScheduleProcess != IntPtr.Zero)
            {
                AddressBook.CommonUtil.Win32APIs.SetEvent(hEventScheduleProcess);
                AddressBook.CommonUtil.Win32APIs.CloseHandle(hEventScheduleProcess);
            }
            // The tray icon is hidden before shutdown so that it does not stay in the tray after
            // the process ends. The window is only read: creating it here, on this non-STA thread,
            // would throw before the shutdown.
            NotifyWindow notifyWindow = NotifyWindow.ExistingInstance;
            if (notifyWindow != null)
                notifyWindow.NotifyTray.Visible = false;
            // InvokeShutdown may be called from this thread; it stops the dispatcher loop, which
            // makes Run in Main return.
            Instance.Dispatcher.InvokeShutdown();
        }
    }

    /// <summary>
    /// Scheduler task for one reminder event. When due, it shows itself in the NotifyWindow; after
    /// completion it advances or deletes its stored event.
    /// </summary>
    public class ReminderTask : ITask
    {

        ///////////////////////////////////////////////
        //// Public Methods And Attributes /////////////
        private ReminderEvent _reminderEvent;
        private string _remindInfo;
        /// <summary>
        /// Set by the provider when this task has been replaced or dropped. Such a task is removed
        /// from the window on its next run, and it makes HasNextTime false and OnTaskComplete
        /// return early.
        /// </summary>
        private bool _suicideOnFinish;
        public ReminderEvent ReminderEvent
        {
            get { return _reminderEvent; }
            set { _reminderEvent = value; }
        }
        public string RemindInfo
        {
            get { return _remindInfo; }
            set { _remindInfo = value; }
        }

        /// <summary>
        /// do the task, in this notify application, we pop up a
        /// notification window to message user to do something
        /// </summary>
        private delegate void DoTaskDelegate(Telranix.AddressBook.DataLayer.Schedule.Scheduler.UserInteractiveTaskCompleteDelegate completeDel);
        /// <summary>
        /// Runs on the UI thread through DoInteractively. It points the window's callback at this
        /// run's delegate and unhides the icon and window. It then removes a retired task, or adds
        /// the task once with its text built. A task already in the list is not added again, so a
        /// repeat run changes only the callback and visibility.
        /// </summary>
        private void DoTask(Telranix.AddressBook.DataLayer.Schedule.Scheduler.UserInteractiveTaskCompleteDelegate completeDel)
        {            
            NotifyWindow win = NotifyWindow.GetInstance();
            win.TaskCompleteCallBack = completeDel;
            win.NotifyTray.Visible = true;
            win.Visibility = Visibility.Visible;
            // if the task is suicide, just remove it
            if (SuicideOnFinish)
            {
                win.RemoveTask(this);
                return;
            } 
            if (!win.TaskList.Contains(this))
            {
                StringBuilder builder = new StringBuilder();
                // TargetObj has to be a Contact and EventDate has to hold a value; the format gets
                // first name, last name, event type text, month and day.
                Contact contact = ReminderEvent.TargetObj as Contact;
                builder.AppendFormat(StringTable.Find("ReminderInfo1"), contact.FirstName, contact.LastName,
                    EventTypeDisplayStringFromEventTypeString(ReminderEvent.EventType),
                    ReminderEvent.EventDate.Value.Month, ReminderEvent.EventDate.Value.Day);
                builder.Append(" " + StringTable.Find("ReminderInfo2"));
                // The whole interval in minutes, for example 1 hour 30 minutes gives 90.
                builder.AppendFormat(" " + StringTable.Find("ReminderInfo3"), (int)ReminderEvent.SnoozeInterval.TotalMinutes);
                builder.Append(" " + StringTable.Find("ReminderInfo4"));
                RemindInfo = builder.ToString();
                win.TaskList.Add(this);
                // An empty point places the popup at the bottom right of the primary working area.
                win.PopBalloonTipWindow(System.Drawing.Point.Empty);
            }
        }
        /// <summary>
        /// Maps the three known type strings with a case-sensitive compare; any other string gives
        /// an empty display text.
        /// </summary>
        private string EventTypeDisplayStringFromEventTypeString(string type)
        {
            string displayString = "";
            if (string.Compare(type, "Birthday") == 0)
            {
                displayString = StringTable.Find("BirthdayDisplayString");
            }
            else if (string.Compare(type, "Anniversary") == 0)
            {
                displayString = StringTable.Find("AnnniversaryDisplayString");
            }
            else if (string.Compare(type, "SpecialOccasion") == 0)
            {
                displayString = StringTable.Find("SpecialOccasionDisplayString");
            }
            return displayString;
        }
        public bool SuicideOnFinish
        {
            get { return _suicideOnFinish; }
            set { _suicideOnFinish = value; }
        }

        /////implement ITask interface ///////////////////
        Telranix.AddressBook.DataLayer.BusinessObject.Trigger ITask.Trigger
        {
            get { return _reminderEvent.Trigger; }
        }
        bool ITask.DoSilent()
        {
            return false;
        }
        /// <summary>
        /// False once the trigger has no runs left or the task has been retired.
        /// </summary>
        bool ITask.HasNextTime
        {
            get
            {
                // only process this task once
                if (_reminderEvent.Trigger.RemainingTimes == 0 || SuicideOnFinish)
                    return false;
                return true;
            }
        }
        bool ITask.IsUserInteractiveDo
        {
            get { return true; }
        }
        /// <summary>
        /// Queues DoTask on the application dispatcher and returns false right away, before the
        /// window is shown. The user's choice reaches the scheduler later, when
        /// NotifyWindow.TaskComplete invokes completeDel.
        /// </summary>
        bool ITask.DoInteractively(Telranix.AddressBook.DataLayer.Schedule.Scheduler.UserInteractiveTaskCompleteDelegate completeDel)
        {
            ReminderController.Instance.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new DoTaskDelegate(DoTask), completeDel);
            return false;
        }
        /// <summary>
        /// Retired tasks and snoozed tasks, whose trigger Snooze already moved, are skipped.
        /// Otherwise the trigger advances; when no runs remain the stored event is deleted, and
        /// otherwise its new schedule is saved.
        /// </summary>
        void ITask.OnTaskComplete()
        {
            if (SuicideOnFinish || _reminderEvent.InSnoozing) return;
            _reminderEvent.Trigger.UpdateNextTime();
            if (_reminderEvent.Trigger.RemainingTimes == 0)
            {
                ContactEventReminderDao.DeleteReminderEvent(_reminderEvent);
            }
            else
            {
                // update the reminder event to TriggerDataObject
                ContactEventReminderDao.UpdateScheduleForReminderEvent(_reminderEvent);
            }
        }       
    }
    class ReminderTaskProvider : ITaskProvider
    {
        List<ITask> ITaskProvider.Tasks
        {
            get
            {
                // get tasks according to time and system status
                List<ITask> tasks = new List<ITask>();
                // Every reminder due up to today's date is read again on each access, so each call
                // returns new ReminderTask objects. One reminder without a trigger ends the whole
                // read with an exception.
                List<ReminderEvent> reminders= ContactEventReminderDao.GetRemindersTillDate(DateTime.Now.Date);
                ReminderTask rt;
                foreach (ReminderEvent re in reminders)
                {
                    rt = new ReminderTask();
                    rt.ReminderEvent = re;
                    if(rt.ReminderEvent.Trigger==null)
                        throw new System.Exception("Task reminder trigger is null");
                    tasks.Add(rt);
                }
                return tasks;
            }
        }        
        /// <summary>
        /// Reconciles the scheduler's list, changed in place, with a fresh read, matching tasks by
        /// event GUID. When a match's business values differ, the new task is added and the old one
        /// is either removed, if it is not running, or marked to retire after its run. Unmatched
        /// new GUIDs are added, and GUIDs no longer read are removed or marked the same way.
        /// Unchanged tasks keep their existing object.
        /// </summary>
        void ITaskProvider.SynchronizeTasks(List<ITask> schedulerTasks, List<ITask> schedulerRunningTasks)
        {
            List<ReminderTask> latestTasks = ConvertToReminderTasks(((ITaskProvider)this).Tasks);
            List<ReminderTask> schedulingTasks = ConvertToReminderTasks(schedulerTasks);
            List<ReminderTask> runningTasks = ConvertToReminderTasks(schedulerRunningTasks);

            List<ReminderTask> finishedTasks;
            List<ReminderTask> unfinishedTasks;
            // A scheduled task that is absent from the running list counts as finished and can be
            // removed from the scheduler at once.
            ClassifySchedulingReminderTasks(schedulingTasks, runningTasks, out finishedTasks, out unfinishedTasks);
            // update if it's changed( update periodically)
            ReminderTask scheduledTask;
            foreach (ReminderTask newTask in latestTasks)
            {
                scheduledTask = FindReminderTaskByGUID(schedulingTasks, newTask);
                if (scheduledTask != null)
                {
                    if (!newTask.ReminderEvent.BusinessValueEquals(scheduledTask.ReminderEvent))
                    {
                        schedulerTasks.Add(newTask);                       

                        if (finishedTasks.Contains(scheduledTask))
                        {
                            schedulerTasks.Remove(scheduledTask);
                        }
                        else
                        {
                            // not finished, remove it after it even runs
                            scheduledTask.SuicideOnFinish = true;
                        }                        
                    }
                }
                else
                {
                    // add
                    schedulerTasks.Add(newTask);
                }
            }
            ReminderTask latestTask;
            // schedulingTasks is the snapshot taken before the first loop, so tasks added there
            // are not visited here.
            foreach (ReminderTask originalTask in schedulingTasks)
            {
                latestTask = FindReminderTaskByGUID(latestTasks, originalTask);
                if (latestTask == null)
                {
                    if (finishedTasks.Contains(originalTask))
                    {
                        // finished, remove it
                        schedulerTasks.Remove(originalTask);
                    }
                    else
                    {
                        // not finished, remove it after it even runs
                        originalTask.SuicideOnFinish = true;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only ReminderTask items, in their order; items of any other type are left out.
        /// </summary>
        private List<ReminderTask> ConvertToReminderTasks(List<ITask> generalTasks)
        {
            List<ReminderTask> reminderTasks = new List<ReminderTask>();
            foreach (ITask task in generalTasks)
            {
                if (task is ReminderTask)
                {
                    reminderTasks.Add(task as ReminderTask);
                }
            }
            return reminderTasks;
        }
        /// <summary>
        /// Membership uses List.Contains, which compares ReminderTask objects by reference because
        /// the class does not override Equals.
        /// </summary>
        private void ClassifySchedulingReminderTasks(List<ReminderTask> schedulingTasks,
            List<ReminderTask> runningTasks, out List<ReminderTask> finishedTasks, out List<ReminderTask> unfinishedTasks)
        {
            finishedTasks = new List<ReminderTask>();
            unfinishedTasks = new List<ReminderTask>();
            foreach (ReminderTask re in schedulingTasks)
            {
                if (runningTasks.Contains(re))
                {
                    unfinishedTasks.Add(re);
                }
                else
                {
                    finishedTasks.Add(re);
                }
            }
        }
        private ReminderTask FindReminderTaskByGUID(List<ReminderTask> tasks, ReminderTask keyTask)
        {
            // A task left to end after its run (SuicideOnFinish) has been replaced, so its
            // replacement with the same GUID is the one found.
            foreach (ReminderTask re in tasks)
            {
                // Returns the first match in list order, or null when none matches.
                if (!re.SuicideOnFinish && re.ReminderEvent.GUID == keyTask.ReminderEvent.GUID)
                {
                    return re;
                }
            }
            return null;
        }
    }
}
