/*
 * Shows one always-on-top reminder popup with a tray icon, holding a list of due reminders and
 * paging through them one at a time. Tasks join TaskList and the window appears through
 * PopBalloonTipWindow. Dismiss, Snooze and Launch each set the current reminder's snooze state and
 * then call TaskComplete, which reports the task to the completion callback, drops it, and either
 * hides everything when the list empties or clamps the index and redraws. The ItemFadeOut
 * storyboard animates the window: mouse entry rewinds and pauses it, while mouse exit and each new
 * popup resume it. A tray-icon click re-pops the window at the cursor.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;

namespace Telranix.ReminderApp
{
    /// <summary>
    /// Holds the user32 import that reads the mouse position in screen pixels for the tray-click
    /// handler.
    /// </summary>
    class Win32
    {
        /// <summary>
        /// Sequential layout keeps X then Y as two consecutive 32-bit ints, the shape the native
        /// call fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }

            public int X;
            public int Y;
        }

        /// <summary>
        /// Fills pt with the cursor position in screen coordinates; the bool result reports whether
        /// the call succeeded.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);
    }

    public partial class NotifyWindow : Window
    {
        /// <summary>
        /// Registry path parts and the executable name that LaunchGreetingCardFactory uses to find
        /// and start an installed program.
        /// </summary>
        private const string REGEDIT_SOFTWARE = "SOFTWARE";
        private const string REGEDIT_WELRIDEX = "WelriDex";
        private const string REGEDIT_GREETING_CARD = "Print Artist Platinum 24";
        private const string REGEDIT_INSTALL_PATH = "Directory";
        private const string SOFTWARE_APP_NAME_DEBUG = "d_PrintArtist.exe";
        private const string SOFTWARE_APP_NAME = "PrintArtist.exe";

        /// <summary>
        /// Position in _taskList of the reminder on screen; TaskComplete and the arrow handlers
        /// keep it within 0..Count-1 while the list is non-empty.
        /// </summary>
        private int _currentReminderIndex;
        private NotifyIcon _notifyIcon;
        private List<ReminderTask> _taskList = new List<ReminderTask>();
        /// <summary>
        /// Set once by GetInstance and never cleared, so hiding the window keeps it for reuse by
        /// later reminders.
        /// </summary>
        private static NotifyWindow _notifyWindow = null;// using singleton pattern

        /// <summary>
        /// Scheduler callback run for each task that TaskComplete removes; ReminderTask.DoTask sets
        /// it again every time a task is shown.
        /// </summary>
        private Telranix.AddressBook.DataLayer.Schedule.Scheduler.UserInteractiveTaskCompleteDelegate _taskCompleteCallBack;
        public int CurrentReminderIndex
        {
            get { return _currentReminderIndex; }
            set { _currentReminderIndex = value; }
        }
        public List<ReminderTask> TaskList
        {
            get { return _taskList; }
            set { _taskList = value; }
        }
        public NotifyIcon NotifyTray
        {
            get { return _notifyIcon; }
            set { _notifyIcon = value; }
        }
        /// <summary>
        /// Creates and shows the window on the first call, then returns that same instance. It
        /// builds a WPF window, so it has to run on the UI thread, which is where
        /// ReminderTask.DoTask runs it.
        /// </summary>
        public static NotifyWindow GetInstance()
        {
            if (_notifyWindow==null)
            {
                _notifyWindow = new NotifyWindow();
                _notifyWindow.Show();
            }
            return _notifyWindow;
        }
        /// <summary>
        /// The window if one has been created; null before the first reminder. It creates nothing,
        /// so any thread may read it.
        /// </summary>
        internal static NotifyWindow ExistingInstance
        {
            get { return _notifyWindow; }
        }
        /// <summary>
        /// Private, so GetInstance is the only way to get a window.
        /// </summary>
        private NotifyWindow()
        {
            InitializeComponent();
            // The icon is visible from creation; TaskComplete hides it when the last reminder
            // goes, and DoTask shows it again.
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Text = "Reminder";
            _notifyIcon.Icon = Telranix.ReminderApp.Properties.Resources.TrayIcon;
            _notifyIcon.Visible = true;

            _notifyIcon.MouseClick += NotifyIconMouseClick;
            ShowInTaskbar = false;
            Topmost = true;
            // Begin with the controllable flag set lets the later Pause, Seek and Resume calls act
            // on this clock; pausing at once keeps the fade from running until a popup resumes it.
            GetStoryBoard().Begin(this, true);
            GetStoryBoard().Pause(this);
        }

        /// <summary>
        /// A task that is not in the list is ignored. Pointing the index at the task first makes
        /// TaskComplete act on that task.
        /// </summary>
        public void RemoveTask(ReminderTask task)
        {
            int index = _taskList.IndexOf(task);

            if (index >= 0)
            {
                _currentReminderIndex = index;

                TaskComplete();
            }
        }
        internal Telranix.AddressBook.DataLayer.Schedule.Scheduler.UserInteractiveTaskCompleteDelegate TaskCompleteCallBack
        {
            set { _taskCompleteCallBack = value; }
        }
        /// <summary>
        /// The callback gets the task before it leaves the list. After removal the index can point
        /// past the end: removing the last of three at index 2 leaves Count 2, so the index is
        /// clamped to 1. Removing at index 0 keeps index 0, which then shows the former second
        /// task.
        /// </summary>
        private void TaskComplete()
        {
            _taskCompleteCallBack(_taskList[_currentReminderIndex],false);

            _taskList.RemoveAt(_currentReminderIndex);

            // With nothing left, the icon and window are hidden and ShowReminderMessage is
            // skipped, since it would index an empty list.
            if (_taskList.Count == 0)
            {
                _notifyIcon.Visible = false;    
                Visibility=Visibility.Hidden;
                return;
            }

            if (_currentReminderIndex > _taskList.Count - 1)
            {
                _currentReminderIndex = _taskList.Count-1;
            }

            ShowReminderMessage();
        }
        private void Dismiss(object sender, System.EventArgs e)
        {
            // does dismiss - set the flag thant this is not a snoozed task 
            // so that the next time it will not be snoozed
            _taskList[_currentReminderIndex].ReminderEvent.InSnoozing = false;
            // the dismiss case, we execute next scheduled time
            TaskComplete();            
        }

        private void Snooze(object sender, System.EventArgs e)
        {
            // set the flag to true
            _taskList[_currentReminderIndex].ReminderEvent.InSnoozing = true;
            // Moves the trigger to now plus the snooze interval, so 10:00 with a 15-minute
            // interval gives 10:15. Because InSnoozing is set, OnTaskComplete leaves this time in
            // place instead of advancing it.
            _taskList[_currentReminderIndex].ReminderEvent.Trigger.OcurrsWhen = 
                DateTime.Now.Add(_taskList[_currentReminderIndex].ReminderEvent.SnoozeInterval);
            TaskComplete();
        }

        private void Launch(object sender, System.EventArgs e)
        {
            // set the flag to false the next time it will not be snoozed
            _taskList[_currentReminderIndex].ReminderEvent.InSnoozing = false;
            // The boolean result is not used; the reminder completes whether or not the program
            // starts.
            LaunchGreetingCardFactory(); 
            TaskComplete();
        }
        /// <summary>
        /// Opens HKLM\SOFTWARE and then two fixed subkeys, all read-only, to reach a value holding
        /// an install directory. It returns false as soon as a key, the value or the file is
        /// missing. Each parent key is closed once its child has been opened.
        /// </summary>
        private bool LaunchGreetingCardFactory()
        {
            Microsoft.Win32.RegistryKey local = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey softwareKey = local.OpenSubKey(REGEDIT_SOFTWARE, false);
            if (softwareKey == null) return false;
            Microsoft.Win32.RegistryKey makerKey = softwareKey.OpenSubKey(REGEDIT_WELRIDEX, false);
            softwareKey.Close();
            if (makerKey == null) return false;
            Microsoft.Win32.RegistryKey greetingCardKey = makerKey.OpenSubKey(REGEDIT_GREETING_CARD, false);
            makerKey.Close();
            if (greetingCardKey == null) return false;
            object installPath = greetingCardKey.GetValue(REGEDIT_INSTALL_PATH);
            greetingCardKey.Close();
            if (installPath == null) return false;
            // The executable name is appended directly, so the stored directory has to end with a
            // path separator for the file check to find it.
            StringBuilder sb = new StringBuilder(installPath.ToString());
            sb.Append(SOFTWARE_APP_NAME);
            if (!System.IO.File.Exists(sb.ToString())) return false;
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = sb.ToString();
            process.Start();
            return true;
        }
        /// <summary>
        /// A click with any mouse button re-shows the popup with its bottom-right corner at the
        /// cursor.
        /// </summary>
        private void NotifyIconMouseClick(object sender, MouseEventArgs e)
        {
            Win32.POINT cursor;
            Win32.GetCursorPos(out cursor);            
            PopBalloonTipWindow(new System.Drawing.Point(cursor.X, cursor.Y));
        }
        /// <summary>
        /// UpdateLayout refreshes ActualWidth and ActualHeight for the new text before the window
        /// is positioned. An empty point puts the window at the bottom right of the primary working
        /// area. Any other point becomes the window's bottom-right corner. Screen and cursor give
        /// device pixels, which are scaled to the window's device-independent units.
        /// </summary>
        public void PopBalloonTipWindow(System.Drawing.Point referencePoint)
        {
            ShowReminderMessage();
            this.UpdateLayout();
            
            // locate window position
            System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
            double w = this.ActualWidth;
            double h = this.ActualHeight;
            // Scale for this window's monitor. At 150%, a working-area right edge of 1920 pixels
            // becomes 1280 units, so a window 300 units wide gets Left 980.
            System.Windows.DpiScale dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
            if (referencePoint.IsEmpty)
            {
                Left = primaryScreen.WorkingArea.Right / dpi.DpiScaleX - w;
                Top = primaryScreen.WorkingArea.Bottom / dpi.DpiScaleY - h;
            }
            else
            {
                Left = referencePoint.X / dpi.DpiScaleX - w;
                Top = referencePoint.Y / dpi.DpiScaleY - h;
            }

            // animation
            GetStoryBoard().Seek(this, new System.TimeSpan(0), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);

            // Rewinding restarts the fade on every popup; Resume is needed only when mouse entry
            // or the constructor left the clock paused.
            if (GetStoryBoard().GetIsPaused(this))
            {
                GetStoryBoard().Resume(this);
            }
        }
        /// <summary>
        /// The counter shows a 1-based position: index 1 of 3 tasks passes 2 and 3 to the
        /// ReminderDisplayMessage format. It needs a non-empty list and an index in range.
        /// </summary>
        private void ShowReminderMessage()
        {
            StringBuilder messageBuilder = new StringBuilder(256);
            
            messageBuilder.AppendFormat(Telranix.AddressBook.CommonUtil.StringTable.Find("ReminderDisplayMessage"),
                                        _currentReminderIndex + 1, _taskList.Count);
            textReminderInfo.Text = messageBuilder.ToString();
            textTip.Text = _taskList[_currentReminderIndex].RemindInfo;
            SetNavigationStatus();
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the window lets the fade run on from the start point where OnMouseEnter held
            // it.
            if (GetStoryBoard().GetIsPaused(this))
            {
                GetStoryBoard().Resume(this);
            }
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // While the pointer is over the window, the fade stays at its first frame.
            GetStoryBoard().Seek(this, new System.TimeSpan(0), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);
            GetStoryBoard().Pause(this);
        }

        /// <summary>
        /// At index 0 nothing changes.
        /// </summary>
        private void PreviousReminder(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CurrentReminderIndex - 1 >= 0)
            {
                CurrentReminderIndex -= 1;
                ShowReminderMessage();
            }
        }

        /// <summary>
        /// At the last index nothing changes.
        /// </summary>
        private void NextReminder(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_taskList.Count > CurrentReminderIndex + 1)
            {
                CurrentReminderIndex += 1;
                ShowReminderMessage();
            }
        }

        /// <summary>
        /// Each arrow is enabled only where a move is possible. Both are off for zero or one task;
        /// otherwise previous is off at index 0 and next is off at the last index. For example, 3
        /// tasks at index 2 enable only previous.
        /// </summary>
        private void SetNavigationStatus()
        {
            if (_taskList.Count == 0)
            {
                this.next.IsEnabled = false;
                this.previous.IsEnabled = false;
                return;
            }

            if (_taskList.Count == 1)
            {
                this.next.IsEnabled = false;
                this.previous.IsEnabled = false;
                return;
            }

            this.previous.IsEnabled = true;
            this.next.IsEnabled = true;

            if (CurrentReminderIndex + 1 == _taskList.Count)
            {
                this.next.IsEnabled = false;
            }

            if (CurrentReminderIndex == 0)
            {
                this.previous.IsEnabled = false;
            }
        }

        /// <summary>
        /// Every animation call looks the storyboard up here by key and uses this window as the
        /// controlling object.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard GetStoryBoard()
        {
            object obj = FindResource("ItemFadeOut");
            if (obj == null)
            {
                throw new System.Exception("Must have a story board");
            }

            return obj as System.Windows.Media.Animation.Storyboard;
        }
    }
}
