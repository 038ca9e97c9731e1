/*
 * Describes the ContactEventReminder table: its name, eleven columns in a fixed order with their
 * DbDataType types, the primary key on ContactEventReminderID, and one index on ContactID. Every
 * property builds new DbField, DbIndex or FieldList objects on each read, so changes a caller
 * makes to a returned object never affect later reads. FieldList gathers the individual field
 * properties, and the index takes its column name from ContactIDField. Renaming a column in its
 * field property therefore carries through to the list, the primary key and the index.
 */
using System;
using System.Collections.Generic;
using Telranix.AddressBook.DataLayer.Helper;

namespace Telranix.AddressBook.DataLayer.TableSchema
{
    class ContactEventReminderTableSchema
    {
        public static string TableName
        {
            get
            {
                return "ContactEventReminder";
            }
        }

        #region Fields
        /// <summary>
        /// The order of the Add calls sets the column order. PrimaryKeyName is the constraint name,
        /// while PrimaryKeyFieldName names the key column.
        /// </summary>
        public static FieldList FieldList
        {
            get
            {
                FieldList fieldList = new FieldList();

                fieldList.Add(ContactEventReminderIDField);
                fieldList.Add(ContactIDField);
                fieldList.Add(ScheduleIDField);
                fieldList.Add(InSnoozingField);
                fieldList.Add(SnoozingIntervalField);
                fieldList.Add(FallInSnoozingTimeField);
                fieldList.Add(InAdvanceDateTimeField);
                fieldList.Add(EventDateField);
                fieldList.Add(RemindTimeField);
                fieldList.Add(RepeatTimesField);
                fieldList.Add(GUIDField);
                fieldList.PrimaryKeyName = "PKContactEventReminderID";
                fieldList.PrimaryKeyFieldName = ContactEventReminderIDField.Name;

                return fieldList;
            }
        }
        #endregion

        #region Indexes
        /// <summary>
        /// Holds one index only. Any index added here is rebuilt on every read like the fields.
        /// </summary>
        public static List<DbIndex> IndexList
        {
            get
            {
                List<DbIndex> indexList = new List<DbIndex>();
                indexList.Add(IndexContactID);

                return indexList;
            }
        }

        /// <summary>
        /// Names the index idxContactID and places it on the ContactID column.
        /// </summary>
        public static DbIndex IndexContactID
        {
            get
            {
                return new DbIndex("idxContactID", ContactIDField.Name);
            }
        }
        #endregion

        #region Field List
        public static DbField ContactEventReminderIDField
        {
            get 
            {
                // The key column uses DbDataType.IntNotNull, while the other integer columns use
                // DbDataType.Integer.
                return new DbField("ContactEventReminderID", DbDataType.IntNotNull);
            }
        }

        public static DbField ContactIDField
        {
            get
            {
                return new DbField("ContactID", DbDataType.Integer);
            }
        }

        public static DbField ScheduleIDField
        {
            get
            {
                return new DbField("ScheduleID", DbDataType.Integer);
            }
        }

        public static DbField InSnoozingField
        {
            get
            {
                // Bit column holding the snoozing flag.
                return new DbField("InSnoozing", DbDataType.Bit);
            }
        }

        public static DbField SnoozingIntervalField
        {
            get
            {
                // The interval is stored with the DateTime type, not as a number.
                return new DbField("SnoozingInterval", DbDataType.DateTime);
            }
        }

        public static DbField FallInSnoozingTimeField
        {
            get
            {
                return new DbField("FallInSnoozingTime", DbDataType.DateTime);
            }
        }

        public static DbField InAdvanceDateTimeField
        {
            get
            {
                return new DbField("InAdvanceDateTime", DbDataType.DateTime);
            }
        }

        public static DbField EventDateField
        {
            get
            {
                return new DbField("EventDate", DbDataType.DateTime);
            }
        }

        public static DbField RemindTimeField
        {
            get
            {
                return new DbField("RemindTime", DbDataType.DateTime);
            }
        }

        public static DbField RepeatTimesField
        {
            get
            {
                return new DbField("RepeatTimes", DbDataType.Integer);
            }
        }

        public static DbField GUIDField
        {
            get
            {
                // Appends a length suffix of 50 to the Nvarchar type.
                return new DbField("GUID", DbDataType.Nvarchar + "(50)");
            }
        }
        #endregion
    }
}
