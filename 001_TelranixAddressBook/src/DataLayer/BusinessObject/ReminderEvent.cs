using System;
using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.DataLayer.BusinessObject
{
    public class ReminderEvent
    {
        #region Fields

        /// <summary>
        /// -1 means no database value has been assigned yet.
        /// </summary>
        private int _reminderEventID = -1;
        private int _contactID = -1;
        private int _scheduleID = -1;

        private object _targetObj;
        private string _eventType;
        /// <summary>
        /// Default snooze interval is 15 minutes.
        /// </summary>
        private TimeSpan _snoozeInterval = TimeSpan.FromMinutes(15);
        /// <summary>
        /// Zero means no advance alert. GenerateTrigger then adds only the event-day alert.
        /// </summary>
        private TimeSpan _inAdvanceDays = TimeSpan.Zero;
        private bool _inSnoozing;
        private DateTime? _eventDate = null;
        private DateTime? _remindTime;
        private TimeSpan _fallInSnoozingTime;

        // Recurrence rule        
        // Times to remind, infinitly repeat if it's -1
        private int _repeatTimes = -1;

        private Trigger _trigger;

        #endregion // Fields

        #region Constructor
        public ReminderEvent() { }

        public ReminderEvent(string eventType)
        {
            _eventType = eventType;
        }
        #endregion //Constructor

        #region Properties

        /// <summary>
        /// Reminder event ID (primary key in database). 
        /// For internal issue only, valid after method Load() is called,
        /// Invalid for add new ReminderEvent record.
        /// </summary>
        public int ReminderEventID
        {
            get { return _reminderEventID; }
            set { _reminderEventID = value; }
        }

        /// <summary>
        /// Unique contact ID in database.
        /// </summary>
        public int ContactID
        {
            get { return _contactID; }
            set { _contactID = value; }
        }

        /// <summary>
        /// Defines the unique reference to schedule this event uses.
        /// </summary>
        public int ScheduleID
        {
            get { return _scheduleID; }
            set { _scheduleID = value; }
        }

        /// <summary>
        /// Use to hold the target object, e.g. a ContactPerson.
        /// It is the type of Object for large varieties of targets to alert.
        /// </summary>
        public object TargetObj
        {
            get { return _targetObj; }
            set { _targetObj = value; }
        }

        /// <summary>
        /// Type description of this event, such as Birthday or Anniversary, etc.
        /// </summary>
        public string EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }

        /// <summary>
        /// This event would not alert until mark to false.
        /// </summary>
        public bool InSnoozing
        {
            get { return _inSnoozing; }
            set { _inSnoozing = value; }
        }

        /// <summary>
        /// The time (TimeSpan) this event already existed in Snoozing mode.
        /// </summary>
        public TimeSpan FallInSnoozingTime
        {
            get { return _fallInSnoozingTime; }
            set { _fallInSnoozingTime = value; }
        }

        /// <summary>
        /// Defines the interval to alert user the snoozed event.
        /// </summary>
        public TimeSpan SnoozeInterval
        {
            get { return _snoozeInterval; }
            set { _snoozeInterval = value; }
        }

        /// <summary>
        /// Defines how many days in advance to remind user.
        /// </summary>
        public TimeSpan InAdvanceDays
        {
            get { return _inAdvanceDays; }
            set { _inAdvanceDays = value; }
        }

        /// <summary>
        /// Defines the date that would remind user.     
        /// </summary>
        public DateTime? EventDate
        {
            get { return _eventDate; }
            set { _eventDate = value; }
        }

        /// <summary>
        /// Specifies the time of the day to alert user. The default is null, that mean the OS default alert time.
        /// </summary>
        public DateTime? RemindTime
        {
            get { return _remindTime; }
            set { _remindTime = value; }
        }

        public int RepeatTimes
        {
            get { return _repeatTimes; }
            set
            {
                _repeatTimes = value;
            }
        }

        #endregion //Properties

        #region Methods

        public void GenerateTrigger()
        {
            // Call this only once per trigger. To regenerate, set Trigger to null first.
            ErrorAssert.IsTrue(_trigger == null,
                "trigger must be null when calling GenerateTrigger()");

            // Without an event date no trigger is built and _trigger stays null.
            if (!EventDate.HasValue)
            {
                ErrorAssert.NotNull(_eventDate, "event date must not be null");
                _trigger = null;
                return;
            }

            Trigger.MonthlyTriggerData monthlyData = new Trigger.MonthlyTriggerData();
            monthlyData.IsMonthsDays = true; // Occurs every year = month + day
            // The advance alert goes into the lists before the event day. For example, 10 March
            // with 3 days in advance gives Months {3,3} and DaysOfMonth {"7","10"}.
            if (InAdvanceDays != TimeSpan.Zero)
            {
                // Add an in-advance alert
                DateTime date = EventDate.Value - InAdvanceDays;
                DateTime thisYearAdvanceDate = ComputeDate(DateTime.Now.Year, date.Month, date.Day);

                DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // The advance alert moves to today only when today lies strictly between the
                // advance date and the event date, both taken in this year. For example, event on
                // 20 June, 5 days in advance, today 17 June gives an alert on 17 June.
                if (thisYearAdvanceDate < now && now < ComputeDate(now.Year, EventDate.Value.Month, EventDate.Value.Day))
                {
                    // Advance date is in the past and event date is after
                    date = now;
                }

                monthlyData.Months.Add(date.Month);
                monthlyData.DaysOfMonth.Add(date.Day.ToString());
            }

            // Add an real day alert
            monthlyData.Months.Add(EventDate.Value.Month);
            monthlyData.DaysOfMonth.Add(EventDate.Value.Day.ToString());
            // An advance alert in the previous December goes after the January event, keeping
            // the pairs in calendar order.
            if (monthlyData.Months[0] > EventDate.Value.Month)
            {
                monthlyData.Months.Reverse();
                monthlyData.DaysOfMonth.Reverse();
            }

            // Without RemindTime the trigger fires at midnight of the event date.
            DateTime fireTime;
            if (RemindTime.HasValue)
                fireTime = RemindTime.Value;
            else
                fireTime = new DateTime(EventDate.Value.Year, EventDate.Value.Month, EventDate.Value.Day);
            _trigger = new Trigger(monthlyData, fireTime, _repeatTimes, true);

            // Handle the special cases
            if (_repeatTimes != -1 && InAdvanceDays != TimeSpan.Zero)
            {
                DateTime date = EventDate.Value - InAdvanceDays;
                // ComputeDate clamps the day, so an advance date of 29 February still matches in a
                // non-leap year as 28 February.
                if (_trigger.OcurrsWhen.Value.Date == ComputeDate(DateTime.Now.Year, date.Month, date.Day) ||    // Advance date is still in this year
                    _trigger.OcurrsWhen.Value.Date == ComputeDate(DateTime.Now.Year + 1, date.Month, date.Day))   // Advance date has just passed --> Next year
                {
                    _trigger.RemainingTimes += 1;
                }
            }
        }

        /// <summary>
        /// Clamps day to the month's last day, for example (2023, 2, 31) gives 28 Feb 2023.
        /// DaysInMonth throws for a month outside 1 to 12.
        /// </summary>
        private DateTime ComputeDate(int year, int month, int day)
        {
            int d = day;
            if (d > DateTime.DaysInMonth(year, month))
            {
                d = DateTime.DaysInMonth(year, month);
            }

            return new DateTime(year, month, d);
        }

        public Trigger Trigger
        {
            get
            {
                // Trigger must have been generated or assigned before it is read.
                ErrorAssert.NotNull(_trigger, "");
                return _trigger;
            }
            set
            {
                _trigger = value;
            }
        }

        /// <summary>
        /// Check if the essential properties equal the other.
        /// </summary>
        public bool BusinessValueEquals(ReminderEvent other)
        {
            // Compares only the user-set reminder values. IDs, TargetObj, snooze state and GUID
            // are ignored. A null other throws.
            if (EventDate == other.EventDate && EventType == other.EventType
                && InAdvanceDays == other.InAdvanceDays && RemindTime == other.RemindTime
                && RepeatTimes == other.RepeatTimes && SnoozeInterval == other.SnoozeInterval)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Unique ID

        /// <summary>
        /// For Reminder Event match
        /// </summary>
        public Guid GUID
        {
            get
            {
                // GUID can be read only after it has been set.
                ErrorAssert.IsTrue(this._GUID != Guid.Empty, "get _GUID == Guid.Empty");
                return this._GUID;
            }
            set
            {
                // GUID can be set only once. Call ResetGUID before assigning a new one.
                ErrorAssert.IsTrue(this._GUID == Guid.Empty, "set _GUID == Guid.Empty");
                this._GUID = value;
            }
        }

        public void ResetGUID()
        {
            this._GUID = Guid.Empty;
        }

        private Guid _GUID = Guid.Empty;

        #endregion
    }
}
