using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Telranix.AddressBook.DataLayer.BusinessObject;
using Telranix.AddressBook.DataLayer.Helper;
using Telranix.AddressBook.DataLayer.TableSchema;

namespace Telranix.AddressBook.DataLayer.DataObject
{
    /// <summary>
    /// Data Access Object for the reminder events of the contacts. Each event is a row of
    /// ContactEventReminder and its trigger a row of Schedule; both follow the contact as ContactDao
    /// inserts, updates and deletes it.
    /// </summary>
    public static class ContactEventReminderDao
    {
        /// <summary>
        /// Time spans are kept in datetime columns as this date plus the span.
        /// </summary>
        private static readonly DateTime TimeSpanBase = new DateTime(1900, 1, 1);
        private static Db _currentDb;
        private static bool _initialized;

        public static Db CurrentDb
        {
            get { return _currentDb; }
            set { _currentDb = value; }
        }

        /// <summary>
        /// Joins the reminder events to the contacts' changes, once.
        /// </summary>
        public static void Initialize()
        {
            if (_initialized) return;
            _initialized = true;
            ContactDao.InsertContactEvent += InsertReminderEvents;
            ContactDao.UpdateContactEvent += UpdateReminderEvents;
            ContactDao.DeleteContactEvent += DeleteReminderEvents;
        }

        private static void InsertReminderEvents(Contact contact)
        {
            foreach (ReminderEvent reminderEvent in contact.ReminderEvents)
            {
                reminderEvent.ContactID = contact.ContactID;
                reminderEvent.TargetObj = contact;
                InsertReminderEvent(reminderEvent);
            }
        }

        /// <summary>
        /// A stored event keeps its GUID and rows, and only a changed one gets a new trigger, so the
        /// scheduler sees the same task again; new events are inserted and dropped ones deleted.
        /// </summary>
        private static void UpdateReminderEvents(Contact contact)
        {
            Dictionary<int, ReminderEvent> stored = new Dictionary<int, ReminderEvent>();
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbCommand cmd = DbCommandFactory.SelectByField(conn, ContactEventReminderTableSchema.TableName,
                    ContactEventReminderTableSchema.ContactIDField.Name, DbCommandFactory.op_equal, contact.ContactID))
                using (DbDataReader dr = cmd.ExecuteReader())
                    while (dr.Read())
                    {
                        ReminderEvent old = GetOneRowFromDataReader(dr);
                        stored[old.ReminderEventID] = old;
                    }
                foreach (ReminderEvent old in stored.Values)
                    using (DbCommand cmd = DbCommandFactory.SelectByField(conn, ScheduleTableSchema.TableName,
                        ScheduleTableSchema.IDField.Name, DbCommandFactory.op_equal, old.ScheduleID))
                        foreach (DataRow row in CurrentDb.GetDataTable(cmd).Rows)
                            old.EventType = DbDataType.DbValue2String(row[ScheduleTableSchema.EventTypeField.Name]);
                foreach (ReminderEvent reminderEvent in contact.ReminderEvents)
                {
                    ReminderEvent old;
                    reminderEvent.ContactID = contact.ContactID;
                    reminderEvent.TargetObj = contact;
                    if (!stored.TryGetValue(reminderEvent.ReminderEventID, out old))
                    {
                        InsertReminderEvent(reminderEvent);
                        continue;
                    }
                    stored.Remove(old.ReminderEventID);
                    if (reminderEvent.BusinessValueEquals(old)) continue;
                    reminderEvent.ResetGUID();
                    reminderEvent.GUID = old.GUID;
                    reminderEvent.ScheduleID = old.ScheduleID;
                    reminderEvent.Trigger = null;
                    reminderEvent.GenerateTrigger();
                    ScheduleDao.Update(conn, old.ScheduleID, reminderEvent.EventType, reminderEvent.Trigger);
                    DbCommandFactory.UpdateByID(conn, ContactEventReminderTableSchema.TableName, GetFieldValueList(reminderEvent),
                        new KeyValuePair<string, int>(ContactEventReminderTableSchema.ContactEventReminderIDField.Name,
                            old.ReminderEventID)).ExecuteNonQuery();
                }
            }
            foreach (ReminderEvent old in stored.Values)
                DeleteReminderEvent(old);
        }

        private static void DeleteReminderEvents(Contact contact)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                DataTable dt;
                using (DbCommand cmd = DbCommandFactory.SelectByField(conn, ContactEventReminderTableSchema.TableName,
                    ContactEventReminderTableSchema.ContactIDField.Name, DbCommandFactory.op_equal, contact.ContactID))
                {
                    dt = CurrentDb.GetDataTable(cmd);
                }
                foreach (DataRow row in dt.Rows)
                    ScheduleDao.Delete(conn, (int)row[ContactEventReminderTableSchema.ScheduleIDField.Name]);
                DbCommandFactory.DeleteByID(conn, ContactEventReminderTableSchema.TableName,
                    ContactEventReminderTableSchema.ContactIDField.Name, contact.ContactID).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stores a new event of a stored contact with a trigger made from its values and a new GUID.
        /// </summary>
        public static void InsertReminderEvent(ReminderEvent reminderEvent)
        {
            reminderEvent.Trigger = null;
            reminderEvent.GenerateTrigger();
            reminderEvent.ResetGUID();
            reminderEvent.GUID = Guid.NewGuid();
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    reminderEvent.ScheduleID = ScheduleDao.Insert(conn, reminderEvent.EventType, reminderEvent.Trigger);
                    reminderEvent.ReminderEventID = SqlCommandHelper.GetNewID(conn, ContactEventReminderTableSchema.TableName,
                        ContactEventReminderTableSchema.ContactEventReminderIDField.Name);
                    DbCommandFactory.InsertCommand(conn, ContactEventReminderTableSchema.TableName, GetFieldValueList(reminderEvent),
                        new KeyValuePair<string, int>(ContactEventReminderTableSchema.ContactEventReminderIDField.Name,
                            reminderEvent.ReminderEventID)).ExecuteNonQuery();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the event's trigger, with its next occurrence, back to its Schedule row.
        /// </summary>
        public static void UpdateScheduleForReminderEvent(ReminderEvent reminderEvent)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                ScheduleDao.Update(conn, reminderEvent.ScheduleID, reminderEvent.EventType, reminderEvent.Trigger);
            }
        }

        public static void DeleteReminderEvent(ReminderEvent reminderEvent)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    DbCommandFactory.DeleteByID(conn, ContactEventReminderTableSchema.TableName,
                        ContactEventReminderTableSchema.ContactEventReminderIDField.Name, reminderEvent.ReminderEventID).ExecuteNonQuery();
                    ScheduleDao.Delete(conn, reminderEvent.ScheduleID);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// The events whose next occurrence falls on the given date or before it, each with its
        /// type, its trigger and its contact as target.
        /// </summary>
        public static List<ReminderEvent> GetRemindersTillDate(DateTime date)
        {
            List<ReminderEvent> reminders = new List<ReminderEvent>();
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                foreach (DataRow row in ScheduleDao.SelectTillDate(conn, date).Rows)
                {
                    using (DbCommand cmd = DbCommandFactory.SelectByField(conn, ContactEventReminderTableSchema.TableName,
                        ContactEventReminderTableSchema.ScheduleIDField.Name, DbCommandFactory.op_equal, row[ScheduleTableSchema.IDField.Name]))
                    using (DbDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            ReminderEvent reminderEvent = GetOneRowFromDataReader(dr);
                            reminderEvent.EventType = DbDataType.DbValue2String(row[ScheduleTableSchema.EventTypeField.Name]);
                            reminderEvent.Trigger = ScheduleDao.TriggerFromDataRow(row);
                            reminders.Add(reminderEvent);
                        }
                    }
                }
            }
            foreach (ReminderEvent reminderEvent in reminders)
                reminderEvent.TargetObj = ContactDao.SelectContactByID(reminderEvent.ContactID);
            return reminders;
        }

        /// <summary>
        /// The event of the reader's current ContactEventReminder row, without its type and trigger,
        /// which stand in the Schedule table.
        /// </summary>
        public static ReminderEvent GetOneRowFromDataReader(DbDataReader dr)
        {
            ReminderEvent reminderEvent = new ReminderEvent();
            reminderEvent.ReminderEventID = (int)dr[ContactEventReminderTableSchema.ContactEventReminderIDField.Name];
            reminderEvent.ContactID = (int)dr[ContactEventReminderTableSchema.ContactIDField.Name];
            reminderEvent.ScheduleID = (int)dr[ContactEventReminderTableSchema.ScheduleIDField.Name];
            reminderEvent.InSnoozing = (bool)dr[ContactEventReminderTableSchema.InSnoozingField.Name];
            reminderEvent.SnoozeInterval = ToTimeSpan(dr[ContactEventReminderTableSchema.SnoozingIntervalField.Name]);
            reminderEvent.FallInSnoozingTime = ToTimeSpan(dr[ContactEventReminderTableSchema.FallInSnoozingTimeField.Name]);
            reminderEvent.InAdvanceDays = ToTimeSpan(dr[ContactEventReminderTableSchema.InAdvanceDateTimeField.Name]);
            reminderEvent.EventDate = ToDateTime(dr[ContactEventReminderTableSchema.EventDateField.Name]);
            reminderEvent.RemindTime = ToDateTime(dr[ContactEventReminderTableSchema.RemindTimeField.Name]);
            reminderEvent.RepeatTimes = (int)dr[ContactEventReminderTableSchema.RepeatTimesField.Name];
            string guid = DbDataType.DbValue2String(dr[ContactEventReminderTableSchema.GUIDField.Name]);
            if (guid != null)
                reminderEvent.GUID = new Guid(guid);
            return reminderEvent;
        }

        private static Dictionary<string, object> GetFieldValueList(ReminderEvent reminderEvent)
        {
            Dictionary<string, object> fieldValueList = new Dictionary<string, object>();
            fieldValueList[ContactEventReminderTableSchema.ContactIDField.Name] = reminderEvent.ContactID;
            fieldValueList[ContactEventReminderTableSchema.ScheduleIDField.Name] = reminderEvent.ScheduleID;
            fieldValueList[ContactEventReminderTableSchema.InSnoozingField.Name] = reminderEvent.InSnoozing;
            fieldValueList[ContactEventReminderTableSchema.SnoozingIntervalField.Name] = TimeSpanBase + reminderEvent.SnoozeInterval;
            fieldValueList[ContactEventReminderTableSchema.FallInSnoozingTimeField.Name] = TimeSpanBase + reminderEvent.FallInSnoozingTime;
            fieldValueList[ContactEventReminderTableSchema.InAdvanceDateTimeField.Name] = TimeSpanBase + reminderEvent.InAdvanceDays;
            fieldValueList[ContactEventReminderTableSchema.EventDateField.Name] = reminderEvent.EventDate;
            fieldValueList[ContactEventReminderTableSchema.RemindTimeField.Name] = reminderEvent.RemindTime;
            fieldValueList[ContactEventReminderTableSchema.RepeatTimesField.Name] = reminderEvent.RepeatTimes;
            fieldValueList[ContactEventReminderTableSchema.GUIDField.Name] = reminderEvent.GUID.ToString();
            return fieldValueList;
        }

        private static TimeSpan ToTimeSpan(object value)
        {
            return value == DBNull.Value ? TimeSpan.Zero : (DateTime)value - TimeSpanBase;
        }

        private static DateTime? ToDateTime(object value)
        {
            return value == DBNull.Value ? (DateTime?)null : (DateTime)value;
        }
    }
}
