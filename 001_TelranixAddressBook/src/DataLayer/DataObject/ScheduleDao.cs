using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Telranix.AddressBook.DataLayer.BusinessObject;
using Telranix.AddressBook.DataLayer.Helper;
using Telranix.AddressBook.DataLayer.TableSchema;

namespace Telranix.AddressBook.DataLayer.DataObject
{
    /// <summary>
    /// Data Access Object for the Schedule table: one row a trigger, with the date and time of its
    /// next occurrence beside it so that due rows can be selected by date.
    /// </summary>
    public static class ScheduleDao
    {
        private static Db _currentDb;

        public static Db CurrentDb
        {
            get { return _currentDb; }
            set { _currentDb = value; }
        }

        /// <summary>
        /// The trigger stored in the row, its next occurrence taken from ActionTime.
        /// </summary>
        public static Trigger TriggerFromDataRow(DataRow row)
        {
            string text = DbDataType.DbValue2String(row[ScheduleTableSchema.EventTriggerField.Name]);
            Trigger trigger;
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
            {
                trigger = (Trigger)new BinaryFormatter().Deserialize(stream);
            }
            object actionTime = row[ScheduleTableSchema.ActionTimeField.Name];
            trigger.OcurrsWhen = actionTime == DBNull.Value ? (DateTime?)null : (DateTime)actionTime;
            return trigger;
        }

        /// <summary>
        /// The rows whose next occurrence falls on the given date or before it.
        /// </summary>
        internal static DataTable SelectTillDate(DbConnection conn, DateTime date)
        {
            using (DbCommand cmd = DbCommandFactory.SelectByField(conn, ScheduleTableSchema.TableName,
                ScheduleTableSchema.NextActionDateField.Name, DbCommandFactory.op_lessthan, date))
            {
                return CurrentDb.GetDataTable(cmd);
            }
        }

        internal static int Insert(DbConnection conn, string eventType, Trigger trigger)
        {
            int id = SqlCommandHelper.GetNewID(conn, ScheduleTableSchema.TableName, ScheduleTableSchema.IDField.Name);
            DbCommandFactory.InsertCommand(conn, ScheduleTableSchema.TableName, GetFieldValueList(eventType, trigger),
                new KeyValuePair<string, int>(ScheduleTableSchema.IDField.Name, id)).ExecuteNonQuery();
            return id;
        }

        internal static void Update(DbConnection conn, int id, string eventType, Trigger trigger)
        {
            DbCommandFactory.UpdateByID(conn, ScheduleTableSchema.TableName, GetFieldValueList(eventType, trigger),
                new KeyValuePair<string, int>(ScheduleTableSchema.IDField.Name, id)).ExecuteNonQuery();
        }

        internal static void Delete(DbConnection conn, int id)
        {
            DbCommandFactory.DeleteByID(conn, ScheduleTableSchema.TableName, ScheduleTableSchema.IDField.Name, id).ExecuteNonQuery();
        }

        private static Dictionary<string, object> GetFieldValueList(string eventType, Trigger trigger)
        {
            Dictionary<string, object> fieldValueList = new Dictionary<string, object>();
            string text;
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, trigger);
                text = Convert.ToBase64String(stream.ToArray());
            }
            fieldValueList[ScheduleTableSchema.EventTypeField.Name] = eventType;
            fieldValueList[ScheduleTableSchema.EventTriggerField.Name] = text;
            fieldValueList[ScheduleTableSchema.NextActionDateField.Name] =
                trigger.OcurrsWhen.HasValue ? (object)trigger.OcurrsWhen.Value.Date : null;
            fieldValueList[ScheduleTableSchema.ActionTimeField.Name] = trigger.OcurrsWhen;
            return fieldValueList;
        }
    }
}
