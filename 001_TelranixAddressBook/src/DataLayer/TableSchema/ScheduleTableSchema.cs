/*
 * Describes the Schedule table's columns, primary key and index in a form that matches the
 * arguments of DbCommandFactory's GetBuildTableCommandText and GetBuildIndexCommandText. Every
 * getter builds new objects on each call, so a caller can change a returned list without affecting
 * later reads. FieldList puts ID first, followed by EventType nvarchar(100), EventTrigger ntext
 * and two datetime columns, and names the primary-key constraint PKID on the ID column.
 */
using System;
using System.Collections.Generic;
using Telranix.AddressBook.DataLayer.Helper;
using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.DataLayer.TableSchema
{
    class ScheduleTableSchema
    {
        static public string TableName { get { return "Schedule"; } }


        /// <summary>
        /// This collection designed to easily give to DB Factory Method
        /// </summary>
        static public FieldList FieldList
        {
            get
            {
                FieldList list = new FieldList();
                list.Add(IDField);
                list.Add(EventTypeField);
                list.Add(EventTriggerField);
                list.Add(NextActionDateField);
                list.Add(ActionTimeField);
                
                list.PrimaryKeyName = "PKID";
                // The key column name is read from IDField, so the constraint and the column
                // definition always use the same name.
                list.PrimaryKeyFieldName = IDField.Name;

                return list;
            }
        }


        static public List<DbIndex> IndexList
        {
            // A single index on NextActionDate, for ScheduleDao.SelectTillDate's lookup by the
            // next action date.
            get
            {
                List<DbIndex> list = new List<DbIndex>();
                // The column is read from NextActionDateField, so the index follows that field's
                // name.
                list.Add(new DbIndex("idxNextActionDateField", NextActionDateField.Name));

                return list;
            }
        }
        /// <summary>
        /// ID Field
        /// </summary>
        static public DbField IDField
        {
            get
            {
                return new DbField("ID", DbDataType.IntNotNull);
            }
        }

        /// <summary>
        /// Event Type Field
        /// </summary>
        static public DbField EventTypeField
        {
            get
            {
                // nvarchar(100) caps event types at 100 characters, while EventTrigger uses ntext
                // for longer text.
                return new DbField("EventType", DbDataType.Nvarchar + "(100)");
            }
        }


        /// <summary>
        /// EventTrigger FIeld
        /// </summary>
        static public DbField EventTriggerField
        {
            get
            {
                return new DbField("EventTrigger", DbDataType.Ntext);
            }
        }


        /// <summary>
        /// NextActionDate Field
        /// </summary>
        static public DbField NextActionDateField
        {
            get
            {
                return new DbField("NextActionDate", DbDataType.DateTime);
            }
        }

        /// <summary>
        /// ActionTime field
        /// </summary>
        static public DbField ActionTimeField
        {
            get
            {
                return new DbField("ActionTime", DbDataType.DateTime);
            }
        }

        
    }
}
