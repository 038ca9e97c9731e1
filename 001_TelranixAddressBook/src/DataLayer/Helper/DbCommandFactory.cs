/*
 * Builds ADO.NET DbCommand objects and CREATE TABLE and CREATE INDEX text by joining table, field
 * and index names into the statement, while data values are passed as parameters. Every command
 * comes from the given connection's CreateCommand, so it belongs to that connection, and nothing
 * is executed here. Parameter names are "@" plus the field name, or "searchText" plus a position
 * for filters. CreateParameter turns null values into DBNull.Value. Insert and update statements
 * bracket field names and name each placeholder after its field, so dictionary keys must be column
 * names that are also valid parameter identifiers. The schema methods return strings, not
 * commands, for the caller to run.
 */
using System;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using Telranix.AddressBook.CommonUtil;
using System.ComponentModel;

namespace Telranix.AddressBook.DataLayer.Helper
{
    /// <summary>
    /// This class create DBCommand object which used to perform Insert, Update, delete, Select ect. on database
    /// </summary>
    class DbCommandFactory
    {
        /// <summary>
        /// Operators for SelectByField's op argument; op_lessthan holds "&lt;=", so comparisons
        /// made with it also match equal values.
        /// </summary>
        public const string op_equal = "=";
        public const string op_lessthan = "<=";

        #region Basic Utility Method to create a basic SQL Command
        /// <summary>
        /// The returned command yields the table's row count as a single scalar; the asserts throw
        /// AssertException before any command is created.
        /// </summary>
        public static DbCommand SelectRecordCount(DbConnection conn, string tableName)
        {
            //Validate the argument
            ErrorAssert.NotNull(conn, "connection variable can't be null");
            ErrorAssert.NotNull(tableName, "tableName variable can't be null");
            ErrorAssert.IsTrue(tableName.Length > 0, "tableName variable can't be empty");

            DbCommand cmd = conn.CreateCommand();
            // For tableName "Schedule" the text is "SELECT COUNT(*) FROM Schedule".
            cmd.CommandText = "SELECT COUNT(*) FROM " + tableName;

            return cmd;
        }

        /// <summary>
        /// MAX over fieldName; on an empty table SQL returns NULL, so a scalar read of this command
        /// gives DBNull.Value rather than a number.
        /// </summary>
        public static DbCommand SelectMaxID(DbConnection conn, string tableName, string fieldName)
        {
            //Validate the argument
            ErrorAssert.NotNull(conn, "connection variable can't be null");
            ErrorAssert.NotNull(tableName, "tableName variable can't be null");
            ErrorAssert.IsTrue(tableName.Length > 0, "tableName variable can't be empty");

            ErrorAssert.NotNull(fieldName, "fieldName variable can't be null");
            ErrorAssert.IsTrue(fieldName.Length > 0, "fieldName variable can't be empty");


            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT MAX(" + fieldName + ") FROM " + tableName;

            return cmd;
        }

        /// <summary>
        /// Unlike the count and max builders, no argument checks run here; a null conn throws
        /// NullReferenceException at CreateCommand.
        /// </summary>
        public static DbCommand SelectAllCommand(DbConnection conn, string tableName)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT * FROM " + tableName;

            return cmd;
        }

        /// <summary>
        /// Each pair is a column name and a direction; Descending maps to DESC and any other value
        /// to ASC.
        /// </summary>
        public static DbCommand SelectAllOrderBy(DbConnection conn, string tableName, List<KeyValuePair<string, ListSortDirection>> orderBy)
        {
            DbCommand cmd = conn.CreateCommand();

            StringBuilder sortClause = new StringBuilder();
            sortClause.Append(" ORDER BY ");
            int i = 0;

            foreach (KeyValuePair<string, ListSortDirection> item in orderBy)
            {
                // The counter only decides whether a comma goes before the next column.
                if (i > 0)
                {
                    sortClause.Append(", ");
                }
                i++;
                // For [(LastName, Ascending), (FirstName, Descending)] the clause becomes " ORDER
                // BY LastName ASC , FirstName DESC ".
                sortClause.Append(item.Key + " ");

                string sortDirection = (item.Value == ListSortDirection.Descending) ? "DESC " : "ASC ";
                sortClause.Append(sortDirection);
            }

            cmd.CommandText = "SELECT * FROM " + tableName + sortClause.ToString();

            return cmd;
        }

        /// <summary>
        /// Selects rows where any listed field contains searchText, with the per-field tests joined
        /// by OR, then sorts them the same way SelectAllOrderBy does.
        /// </summary>
        public static DbCommand SelectAllFilterAndOrderBy(DbConnection conn, string tableName, List<KeyValuePair<string, ListSortDirection>> orderBy, string searchText, IList<string> fields)
        {
            DbCommand cmd = conn.CreateCommand();
            int i = 0;

            StringBuilder filterClause = new StringBuilder();
            filterClause.Append(" WHERE ");
            foreach (string fieldName in fields)
            {
                if (i > 0)
                {
                    filterClause.Append(" OR ");
                }

                // Each field gets its own parameter (searchText0, searchText1, ...), and all of
                // them hold the same pattern; fields [FirstName, LastName] give " WHERE (FirstName
                // LIKE @searchText0) OR (LastName LIKE @searchText1)".
                string paramName = "searchText" + i;
                filterClause.Append("(");
                filterClause.Append(fieldName);
                filterClause.Append(" LIKE @");
                filterClause.Append(paramName);
                filterClause.Append(")");
                // Wrapping the text in % matches it anywhere in the value; any % or _ inside
                // searchText keeps its LIKE wildcard meaning.
                cmd.Parameters.Add(CreateParameter(cmd, paramName, "%" + searchText + "%"));

                i++;
            }


            // Reset so the ORDER BY loop's comma logic starts again after the filter loop has
            // advanced the counter.
            i = 0;

            StringBuilder sortClause = new StringBuilder();
            sortClause.Append(" ORDER BY ");
            foreach (KeyValuePair<string, ListSortDirection> item in orderBy)
            {
                if (i > 0)
                {
                    sortClause.Append(", ");
                }
                i++;
                sortClause.Append(item.Key + " ");

                string sortDirection = (item.Value == ListSortDirection.Descending) ? "DESC " : "ASC ";
                sortClause.Append(sortDirection);
            }

            cmd.CommandText = "SELECT * FROM " + tableName + filterClause.ToString() + sortClause.ToString();

            return cmd;
        }

        public static DbCommand SelectByField(DbConnection conn, string tableName, string fieldName, string op, object fieldValue)
        {
            DbCommand command = conn.CreateCommand();
            command.CommandText = "SELECT * FROM " + tableName + " WHERE " + fieldName + " " + op + " @" + fieldName;
            command.Parameters.Add(CreateParameter(command, fieldName, fieldValue));

            return command;
        }

        /// <summary>
        /// The id column comes first in both the column list and the VALUES list, followed by the
        /// dictionary entries in enumeration order; parameters are added in the same order as their
        /// placeholders.
        /// </summary>
        public static DbCommand InsertCommand(DbConnection conn, string tableName,
           Dictionary<string, object> fieldValueList, KeyValuePair<string, int> idPair)
        {
            DbCommand cmd = conn.CreateCommand();
            StringBuilder insertClauses = new StringBuilder();
            StringBuilder valueClauses = new StringBuilder();

            BuildFieldValueSQLTextForInsert(idPair.Key, insertClauses, valueClauses);
            foreach (KeyValuePair<string, object> item in fieldValueList)
            {
                BuildFieldValueSQLTextForInsert(item.Key, insertClauses, valueClauses);
            }

            // With idPair ("ID", 5) and one entry EventType on Schedule: "INSERT INTO Schedule (
            // [ID] , [EventType]) VALUES (@ID, @EventType)".
            cmd.CommandText = "INSERT INTO " + tableName + " ( " + insertClauses.ToString() +
                ") VALUES (" + valueClauses.ToString() + ")";

            //insert each field value as it corresponding parameter.
            cmd.Parameters.Add(CreateParameter(cmd, idPair.Key, idPair.Value));
            foreach (KeyValuePair<string, object> item in fieldValueList)
            {
                cmd.Parameters.Add(CreateParameter(cmd, item.Key, item.Value));
            }

            return cmd;
        }

        /// <summary>
        /// Sets every dictionary field on the row matched by the id column; the id parameter is
        /// added last, after the SET parameters, matching where its placeholder appears.
        /// </summary>
        public static DbCommand UpdateByID(DbConnection conn, string tableName,
            Dictionary<string, object> fieldValueList, KeyValuePair<string, int> idPair)
        {
            DbCommand cmd = conn.CreateCommand();

            StringBuilder fieldClauses = new StringBuilder();

            foreach (string key in fieldValueList.Keys)
            {
                if (fieldClauses.Length != 0)
                    fieldClauses.Append(", ");
                // SET columns are bracketed, but the WHERE id column is not; {FirstName} with id
                // ContactID on Contact gives "UPDATE Contact SET [FirstName] = @FirstName WHERE
                // ContactID = @ContactID".
                fieldClauses.Append("[" + key + "]" + " = @" + key);
            }

            string idField = idPair.Key;
            cmd.CommandText = "UPDATE " + tableName + " SET " + fieldClauses + " WHERE " +
                idField + " = @" + idField;

            //insert each field value as it corresponding parameter.
            foreach (KeyValuePair<string, object> item in fieldValueList)
            {
                cmd.Parameters.Add(CreateParameter(cmd, item.Key, item.Value));
            }
            cmd.Parameters.Add(CreateParameter(cmd, idPair.Key, idPair.Value));

            return cmd;
        }

        /// <summary>
        /// Deletes rows whose fieldName equals id, with id bound as a parameter named after that
        /// field.
        /// </summary>
        public static DbCommand DeleteByID(DbConnection conn, string tableName, string fieldName, int id)
        {
            DbCommand cmd = conn.CreateCommand();

            cmd.CommandText = "DELETE FROM " + tableName + " WHERE " +
                fieldName + " = @" + fieldName;

            //insert the id value as it corresponding parameter.
            cmd.Parameters.Add(CreateParameter(cmd, fieldName, id));

            return cmd;
        }
        
        /// <summary>
        /// Produces CREATE TABLE text from each field's Name and Type, in list order, and adds a
        /// named PRIMARY KEY constraint only when both key names are non-empty.
        /// </summary>
        public static string GetBuildTableCommandText(string tableName, List<DbField> fieldList,
            string primaryKeyName, string primaryKeyFieldName)
        {
            string sql = "CREATE TABLE " + tableName + " ( ";

            int len = fieldList.Count;
            for (int i = 0; i < len; i++)
            {
                DbField field = fieldList[i];
                string detail = field.Name + " " + field.Type + " , ";

                sql += detail;
            }

            // Each field appends " , ", so TrimEnd removes the last separator; fields ID integer
            // NOT NULL and EventType nvarchar(100) on table T leave "CREATE TABLE T ( ID integer
            // NOT NULL , EventType nvarchar(100)".
            sql = sql.TrimEnd(',',' '); //Remove ending ','

            if (primaryKeyName != null && primaryKeyName.Length > 0 &&
                primaryKeyFieldName != null && primaryKeyFieldName.Length > 0)
            {
                // The constraint clause starts with its own comma because the trim removed the
                // last field's separator.
                string primaryKeyStr = ", CONSTRAINT " + primaryKeyName + " PRIMARY KEY  (" + primaryKeyFieldName + ") ";
                sql += primaryKeyStr;
            }

            sql += " )";

            return sql;
        }

        /// <summary>
        /// index.Type sits between CREATE and the index name, so it must supply the INDEX keyword
        /// itself, with UNIQUE in front if wanted.
        /// </summary>
        public static string GetBuildIndexCommandText(string indexTableName, DbIndex index)
        {
            //CREATE [ UNIQUE ] INDEX index_name
            //ON { table | view } ( column [ ASC | DESC ] [ ,...n ] )

            string sql = "CREATE " + index.Type + " " + index.Name + " ON "
                + indexTableName + " ( " + index.FieldName + " )";

            return sql;
        }
        #endregion

        #region Utility function
        /// <summary>
        /// Appends one bracketed column to the column list and its @-placeholder to the values
        /// list, adding a separator only when that builder already has text.
        /// </summary>
        private static void BuildFieldValueSQLTextForInsert(string fieldName, StringBuilder fieldClause, StringBuilder valueClause)
        {
            if (fieldClause.Length != 0)
            {
                fieldClause.Append(" , ");
            }
            fieldClause.Append('[' + fieldName + ']');

            if (valueClause.Length != 0)
            {
                valueClause.Append(", ");
            }
            valueClause.Append('@' + fieldName);
        }

        //Build SQL Parameter
        private static object CreateParameter(DbCommand cmd, string fieldName, object value)
        {
            // Null becomes DBNull.Value, the value ADO.NET uses for SQL NULL; the parameter is
            // returned as object so it can go straight into Parameters.Add.
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = "@" + fieldName;
            if (value == null)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = value;
            }
            return param;
        }

        /// <summary>
        /// Returns one row per contact and reminder pair: contacts are left-joined to their
        /// reminders, then each reminder to its schedule, so contacts with no reminder or schedule
        /// still appear with NULLs, and a contact with several reminders appears once per reminder.
        /// </summary>
        public static DbCommand AddressBookSelectAll(DbConnection conn)
        {
            DbCommand command = conn.CreateCommand();
            command.CommandText =
  @"SELECT        t1.ContactID, t1.Title, t1.FirstName, t1.MiddleName, t1.LastName, t1.EmailAddress, t1.Address1, t1.Address2, t1.City, t1.StateProvince, t1.ZipPostalCode, 
                         t1.Country, t1.Phone, t1.Mobile, t1.Fax, t1.Office, t1.Notes, t1.ContactEventReminderID, t1.ScheduleID, t1.InSnoozing, t1.SnoozingInterval, 
                         t1.FallInSnoozingTime, t1.InAdvanceDateTime, t1.EventDate, t1.RemindTime, t1.RepeatTimes, t1.GUID, Schedule.EventType, Schedule.EventTrigger, 
                         Schedule.NextActionDate, Schedule.ActionTime 
FROM            (SELECT        Contact.ContactID, Contact.Title, Contact.FirstName, Contact.MiddleName, Contact.LastName, Contact.EmailAddress, Contact.Address1, 
                                                    Contact.Address2, Contact.City, Contact.StateProvince, Contact.ZipPostalCode, Contact.Country, Contact.Phone, Contact.Mobile, Contact.Fax, 
                                                    Contact.Office, Contact.Notes, ContactEventReminder.ContactEventReminderID, ContactEventReminder.ScheduleID, 
                                                    ContactEventReminder.InSnoozing, ContactEventReminder.SnoozingInterval, ContactEventReminder.FallInSnoozingTime, 
                                                    ContactEventReminder.InAdvanceDateTime, ContactEventReminder.EventDate, ContactEventReminder.RemindTime, 
                                                    ContactEventReminder.RepeatTimes, ContactEventReminder.GUID 
                          FROM            Contact LEFT OUTER JOIN 
                                                    ContactEventReminder ON Contact.ContactID = ContactEventReminder.ContactID) AS t1 LEFT OUTER JOIN 
                         Schedule ON t1.ScheduleID = Schedule.ID";
            return command;
        }
        #endregion
    }
}
