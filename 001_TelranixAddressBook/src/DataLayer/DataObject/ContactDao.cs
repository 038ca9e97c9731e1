/*
 * Reads and writes contact records in the database held in CurrentDb, which must be set before any
 * method runs; each call opens a connection and disposes it before returning. Reads run a select
 * built by DbCommandFactory into a DataTable, then GetContactList turns the rows into Contact
 * objects and attaches each contact's reminder events, joined to their schedule rows. Writes run
 * in one transaction per call and report errors through CSReportError. They roll back only if the
 * commit has not yet happened. Listeners on the static events hear of a change only after its
 * commit.
 */
using System;
using System.Collections.Generic;
using Telranix.AddressBook.DataLayer.Helper;
using Telranix.AddressBook.DataLayer.Exceptions;
using Telranix.AddressBook.CommonUtil;
using Telranix.AddressBook.Import;
using Telranix.AddressBook.DataLayer.BusinessObject;
using Telranix.AddressBook.DataLayer.TableSchema;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using System.ComponentModel;



namespace Telranix.AddressBook.DataLayer.DataObject
{
    /// <summary>
    /// Data Access Object(DAO) for Entity Contact
    /// </summary>
    public static class ContactDao
    {
        /// <summary>
        /// Delegate of insert contact event handler, it takes Contact as parameter
        /// </summary>
        public delegate void ContactDaoEventHandler(Contact contact);

        /// <summary>
        /// Raised once per stored contact by Insert and by BatchInsert. Because the event is
        /// static, it keeps instance subscribers reachable until they unsubscribe.
        /// </summary>
        public static event ContactDaoEventHandler InsertContactEvent;
        /// <summary>
        /// Raised by Update after its commit. BatchUpdate stores its changes without raising it.
        /// </summary>
        public static event ContactDaoEventHandler UpdateContactEvent;
        /// <summary>
        /// Raised by Delete after its commit, with the caller's contact object, whose row is
        /// already gone.
        /// </summary>
        public static event ContactDaoEventHandler DeleteContactEvent;
        /// <summary>
        /// Shared by every method in the class. Only GetAllContacts, GetContactsSortBy and
        /// GetContactsSortFilterBy check it with ErrorAssert; every other method calls
        /// OpenConnection on it directly.
        /// </summary>
        private static Db _currentDb;
       
        /// <summary>
        /// Setting this redirects every later call, including the private helpers, to the new
        /// database; the value is not checked.
        /// </summary>
        public static Db CurrentDb
        {
            get { return _currentDb; }
            set { _currentDb = value; }
        }
        
      
        /// <summary>
        /// Return the count of contacts table
        /// </summary>
        /// <returns></returns>
        public static int GetContactsRecordCount()
        {
            int recordCount;
            try
            {
                using (DbConnection conn = _currentDb.OpenConnection())
                {
                    using (DbCommand cmd = DbCommandFactory.SelectRecordCount(conn, ContactTableSchema.TableName))
                    {
                        // ExecuteScalar returns the first cell of the result as an object.
                        // Convert.ToInt32 turns it into an int, and a DBNull there would throw.
                        recordCount = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
            }
            catch (Exception ex)
            {              
                // The error is reported and then rethrown unchanged, so callers still see the
                // original exception type and stack.
                CSReportError.ReportError(ex.Message);
                throw;
            }
            return recordCount;
        }
        /// <summary>
        /// Return all the contacts record as a list
        /// </summary>
        /// <returns></returns>
        public static ContactList GetAllContacts()
        {
            ErrorAssert.NotNull(_currentDb, "CurrentDb can't be null");
            DataTable dt = null;
            using (DbConnection conn = _currentDb.OpenConnection())
            {                
                using (DbCommand cmd = DbCommandFactory.SelectAllCommand(conn, ContactTableSchema.TableName))
                {
                    // The connection closes when this block ends; GetContactList then opens one of
                    // its own to read the reminder and schedule tables.
                    dt = CurrentDb.GetDataTable(cmd);
                }
            }
            // Uses the overload that discards the selection index.
            return GetContactList(dt);
        }
        /// <summary>
        /// Update the specified contact
        /// </summary>
        /// <param name="contact"></param>
        public static void Update(Contact contact)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    bool committed = false;
                    try
                    {
                        // GetFieldValueList supplies every column except the ID. The ID goes in as
                        // the key pair that picks the row to change.
                        DbCommand cmd = DbCommandFactory.UpdateByID(conn, ContactTableSchema.TableName, GetFieldValueList(contact), new KeyValuePair<string, int>(ContactTableSchema.ContactIDField.Name, contact.ContactID));
                        cmd.ExecuteNonQuery();

                        // The event is raised only after the commit. An exception from a listener
                        // still ends in the catch block, which skips the rollback of the committed
                        // row and wraps the error in UpdateRecordException.
                        trans.Commit();
                        committed = true;
                        if (UpdateContactEvent != null)
                        {
                            UpdateContactEvent(contact);
                        }
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError(ex.Message);
                        if (!committed) trans.Rollback();
                        // The exception is wrapped with an empty message, and the real cause stays
                        // in InnerException.
                        throw new UpdateRecordException("", ex);
                    }
                }
            }
        }
        /// <summary>
        /// Update some contacts
        /// </summary>
        /// <param name="contacts"></param>
        public static void BatchUpdate(IList<Contact> contacts)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // All updates share one transaction, so a failure on any contact undoes
                        // every earlier update in the batch.
                        foreach (Contact contact in contacts)
                        {
                            DbCommand cmd = DbCommandFactory.UpdateByID(conn, ContactTableSchema.TableName, GetFieldValueList(contact), new KeyValuePair<string, int>(ContactTableSchema.ContactIDField.Name, contact.ContactID));
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();                        
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError(ex.Message);
                        trans.Rollback();
                        // Unlike Update, this method rethrows the original exception rather than
                        // wrapping it, and it raises no UpdateContactEvent for any contact.
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Batch insert contacts
        /// </summary>
        /// <param name="contacts"></param>
        public static void BatchInsert(IList<Contact> contacts, TaskProgressInfo progress)
        {
            // Kept as a double so that ++count / contacts.Count divides in floating point; with an
            // int, the progress would read 0 until the last row.
            double count = 0;
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    try
                    {
                        // One new ID is fetched up front, and each later row takes the next
                        // integer. A batch of three starting at 42 gets 42, 43 and 44.
                        int contactID = SqlCommandHelper.GetNewID(conn, ContactTableSchema.TableName, ContactTableSchema.ContactIDField.Name);                        
                        foreach (Contact contact in contacts)
                        {
                            DbCommand cmd = DbCommandFactory.InsertCommand(conn, ContactTableSchema.TableName,
                                                            GetFieldValueList(contact),
                                                            new KeyValuePair<string, int>(ContactTableSchema.ContactIDField.Name, contactID));
                            cmd.ExecuteNonQuery();
                           
                            // The ID is set on the object before the commit. If a later row fails,
                            // the catch block resets every contact to -1.
                            contact.ContactID = contactID;

                            if (null != progress)
                            {
                                // For 4 contacts this reports 0.25, 0.5, 0.75 and 1.0. An empty
                                // list never enters the loop, so no division by zero happens.
                                progress.Progress = ++count / contacts.Count;
                            }  

                            ++contactID;

                        }
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError(ex.Message);
                        trans.Rollback();

                        //restore the contacts' IDs to -1
                        foreach (Contact contact in contacts)
                        {
                            contact.ContactID = -1;
                        }

                        throw;
                    }
                    // Listeners hear of the contacts only once they are all stored.
                    if (null != InsertContactEvent)
                    {
                        // These calls sit outside the try block. A listener's exception therefore
                        // reaches the caller after the commit, with no error report and no reset
                        // of the IDs.
                        foreach (Contact contact in contacts)
                            InsertContactEvent(contact);
                    }
                }
            }
        }

        /// <summary>
        /// Insert a new contact, set its ID(calculated by the program)        
        /// </summary>
        /// <param name="contact"></param>
        public static void Insert(Contact contact)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    bool committed = false;
                    try
                    {
                        // The ID is fetched on the same connection that then performs the insert.
                        int contactID = SqlCommandHelper.GetNewID(conn, ContactTableSchema.TableName, ContactTableSchema.ContactIDField.Name);                        
                        DbCommand cmd = DbCommandFactory.InsertCommand(conn, ContactTableSchema.TableName,
                                                        GetFieldValueList(contact),
                                                        new KeyValuePair<string, int>(ContactTableSchema.ContactIDField.Name, contactID));
                        cmd.ExecuteNonQuery();
                        
                        // The commit comes before the event, so listeners only see contacts that
                        // were stored. If a listener throws, the catch block leaves the committed
                        // row and rethrows the listener's error.
                        trans.Commit();
                        committed = true;
                        // This assignment runs only after the commit, so a failed insert leaves
                        // the contact's ID as it was.
                        contact.ContactID = contactID;
                        if (InsertContactEvent != null)
                        {
                            InsertContactEvent(contact);
                        }
                      
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError(ex.Message);
                        if (!committed) trans.Rollback();
                        // Unlike Update and Delete, this method rethrows the original exception
                        // unwrapped.
                        throw;                        
                    }
                }
            }
        }
        /// <summary>
        /// Delete the specified contact
        /// </summary>
        /// <param name="contact"></param>
        public static void Delete(Contact contact)
        {
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                // Delete is the only method that asks for Serializable isolation; the other writes
                // use ReadCommitted.
                using (DbTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable))
                {
                    bool committed = false;
                    try
                    {
                        // Only the ID picks the row; the contact's other fields play no part in
                        // the delete.
                        DbCommand cmd = DbCommandFactory.DeleteByID(conn,
                            ContactTableSchema.TableName,
                            ContactTableSchema.ContactIDField.Name,
                            contact.ContactID);
                        cmd.ExecuteNonQuery();
                        trans.Commit();
                        // The flag stops the catch block from rolling back an already committed
                        // transaction when a DeleteContactEvent listener throws. That listener's
                        // error is still wrapped in DeleteRecordException.
                        committed = true;
                        if (DeleteContactEvent != null)
                        {
                            DeleteContactEvent(contact);
                        }
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError(ex.Message);
                        if (!committed) trans.Rollback();
                        // The message is empty here too, and the cause stays in InnerException.
                        throw new DeleteRecordException("", ex);
                    }
                }
            }
        }
                
        
        /// <summary>
        /// Get the contacts from DB sorted by the propertyNames, the propertyNames contain
        /// the property names and the sort directions of the names. If find the lastSelectedContactID,
        /// the return contacts will contain the selected contact, and the newSelectedIndex will
        /// the index of the contact in the contact list.
        /// </summary>
        /// <param name="propertyNameAndSortDirectionPairs">
        /// the first of KeyValuePair is the property name, the second is the sort direction
        /// </param>
        /// <param name="lastSelectedContactID"></param>
        /// <param name="newSelectedIndex">
        /// the newSelectedIndex of contact if found in the contact list, otherwise it's zero
        /// </param>
        /// <returns></returns>
        public static ContactList GetContactsSortBy(List<KeyValuePair<string, ListSortDirection>> propertyNameAndSortDirectionPairs, int? lastSelectedContactID, out int newSelectedIndex)
        {
            ErrorAssert.NotNull(_currentDb, "CurrentDb can't be null");
            // Property names are mapped to column names before the query is built. An unknown name
            // fails the ErrorAssert check in PropertyName2FieldName.
            List<KeyValuePair<string, ListSortDirection>> fieldAndSortDirectionPairs = GetFieldAndSortDirectionList(propertyNameAndSortDirectionPairs);

            DataTable dt = null;
            try
            {
                using (DbConnection conn = _currentDb.OpenConnection())
                {                   
                    using (DbCommand cmd = DbCommandFactory.SelectAllOrderBy(conn, ContactTableSchema.TableName, fieldAndSortDirectionPairs))
                    {
                        dt = CurrentDb.GetDataTable(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError(ex.Message);
                throw;
            }
                             
            // The selection index is found while the rows are turned into contacts, so it follows
            // the sort order of the query.
            return GetContactList(dt,lastSelectedContactID, out newSelectedIndex);
        }

        /// <summary>
        /// Passes 0 as the selected ID and throws the resulting index away, for callers that need
        /// no selection.
        /// </summary>
        private static ContactList GetContactList(DataTable dt)
        {
            int ignoredIndex;
            int? lastSelectedContactID = 0;
            return GetContactList(dt, lastSelectedContactID, out ignoredIndex);
        }

        private static ContactList GetContactList(DataTable dt, int? lastSelectedContactID,out int newSelectedIndex)
        {
            // Groups every reminder by contact ID, so each contact's list is found by key instead
            // of by rescanning the reminders.
            Dictionary<int, List<ReminderEvent>> remindersDic = new Dictionary<int, List<ReminderEvent>>();

            DataTable scheduleDt = null;
            using (DbConnection conn = _currentDb.OpenConnection())
            {
                DbCommand cmdReminder = DbCommandFactory.SelectAllCommand(conn, ContactEventReminderTableSchema.TableName);
                DbCommand cmdSchedule = DbCommandFactory.SelectAllCommand(conn, ScheduleTableSchema.TableName);

                // The schedule table is loaded before the reminder reader opens, so no second
                // command has to run on this connection while that reader is still reading.
                scheduleDt = CurrentDb.GetDataTable(cmdSchedule);
                using (DbDataReader dr = cmdReminder.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        ReminderEvent reminderEvent = ContactEventReminderDao.GetOneRowFromDataReader(dr);
                        // This is a linear scan: R reminders and S schedules cost up to R × S row
                        // checks. The break keeps the first schedule with a matching ID, and a
                        // reminder with no match keeps the EventType and Trigger that
                        // ContactEventReminderDao gave it.
                        foreach (DataRow row in scheduleDt.Rows)
                        {
                            // The cast needs the ID column to hold a boxed int; a DBNull or
                            // another numeric type throws InvalidCastException.
                            if ((int)row[ScheduleTableSchema.IDField.Name] == reminderEvent.ScheduleID)
                            {
                                reminderEvent.EventType = DbDataType.DbValue2String(row[ScheduleTableSchema.EventTypeField.Name]);
                                reminderEvent.Trigger = ScheduleDao.TriggerFromDataRow(row);
                                break;
                            }                        
                        }

                        // Reminders are added in reader order, so each contact's list keeps that
                        // order.
                        if (remindersDic.ContainsKey(reminderEvent.ContactID))
                        {
                            remindersDic[reminderEvent.ContactID].Add(reminderEvent);
                        }
                        else
                        {
                            List<ReminderEvent> lst = new List<ReminderEvent>();
                            lst.Add(reminderEvent);
                            remindersDic.Add(reminderEvent.ContactID, lst);
                        }
                    }
                }
            }

            ContactList contacts = new ContactList();
            bool selectIndexFound = false;
            int selectIndex = 0;            
            newSelectedIndex = 0;
            // Contacts keep the row order of dt, which carries any ordering from the caller's
            // query.
            foreach (DataRow row in dt.Rows)
            {
                Contact contact = ContactFromDataRow(row);
                if (remindersDic.ContainsKey(contact.ContactID))
                {
                    // Contacts without reminders keep whatever ReminderEvents the Contact
                    // constructor gives them.
                    contact.ReminderEvents = remindersDic[contact.ContactID];
                }
                contacts.Add(contact);

                //test whether lastSelectedContactID exists?
                if (lastSelectedContactID.HasValue && !selectIndexFound)
                {
                    if (lastSelectedContactID == contact.ContactID)
                    {
                        newSelectedIndex = selectIndex;
                        selectIndexFound = true;
                    }
                }
                   
                // The counter advances on every row, matched or not, so it equals the position of
                // the contact just added.
                ++selectIndex;
            }
          
            return contacts;
        }
        private static List<KeyValuePair<string, ListSortDirection>> GetFieldAndSortDirectionList(List<KeyValuePair<string, ListSortDirection>> propertyNameAndSortDirectionPairs)
        {
            List<KeyValuePair<string, ListSortDirection>> fieldAndSortDirectionPairs = new List<KeyValuePair<string, ListSortDirection>>();
            string field;
            foreach (KeyValuePair<string, ListSortDirection> pair in propertyNameAndSortDirectionPairs)
            {
                // Only the key is translated; the sort direction passes through unchanged.
                field = PropertyName2FieldName(pair.Key);
                fieldAndSortDirectionPairs.Add(new KeyValuePair<string, ListSortDirection>(field, pair.Value));
            }
            return fieldAndSortDirectionPairs;
        }

        private static string PropertyName2FieldName(string propertyName)
        {
            // Names are compared case-sensitively with ==, so "firstName" would not match.
            if (propertyName == "Title")
            {
                return ContactTableSchema.TitleField.Name;
            }
            else if (propertyName == "FirstName")
            {
                return ContactTableSchema.FirstNameField.Name;
            }
            else if (propertyName == "LastName")
            {
                return ContactTableSchema.LastNameField.Name;
            }
            else if (propertyName == "MiddleName")
            {
                return ContactTableSchema.MiddleNameField.Name;
            }

            else if (propertyName == "EmailAddress")
            {
                return ContactTableSchema.EmailAddressField.Name;
            }
            else if (propertyName == "Address1")
            {
                return ContactTableSchema.Address1Field.Name;
            }
            else if (propertyName == "Address2")
            {
                return ContactTableSchema.Address2Field.Name;
            }
            else if (propertyName == "City")
            {
                return ContactTableSchema.CityField.Name;
            }
            else if (propertyName == "Country")
            {
                return ContactTableSchema.CountryField.Name;
            }
            else if (propertyName == "StateProvince")
            {
                return ContactTableSchema.StateProvinceField.Name;
            }

            else if (propertyName == "ZipPostalCode")
            {
                return ContactTableSchema.ZipPostalCodeField.Name;
            }
            else if (propertyName == "Phone")
            {
                return ContactTableSchema.PhoneField.Name;
            }
            else if (propertyName == "OfficePhone")
            {
                // The OfficePhone property maps to the schema's OfficeField, not to a field named
                // after the property.
                return ContactTableSchema.OfficeField.Name;
            }
            else if (propertyName == "Mobile")
            {
                return ContactTableSchema.MobileField.Name;
            }

            else if (propertyName == "Fax")
            {
                return ContactTableSchema.FaxField.Name;
            }
            else if (propertyName == "Notes")
            {
                return ContactTableSchema.NotesField.Name;
            }
            else
            {
                ErrorAssert.IsTrue(false, "The propertyName is not recognizable, please check the Contact class");
                // The compiler needs a return value on this path because it cannot tell whether
                // ErrorAssert.IsTrue returns.
                return "";
            }
        }

        /// <summary>
        /// Get the contacts by the filter
        /// </summary>
        /// <param name="propertyNameAndSortDirectionPairs"></param>
        /// <param name="searchText"></param>
        /// <param name="propertiesNames"></param>
        /// <param name="lastSelectedContactID"></param>
        /// <param name="newSelectedIndex"></param>
        /// <returns></returns>
        public static ContactList GetContactsSortFilterBy(List<KeyValuePair<string, ListSortDirection>> propertyNameAndSortDirectionPairs, string searchText, IList<string> propertiesNames, int? lastSelectedContactID,out int newSelectedIndex)
        {
            ErrorAssert.NotNull(_currentDb, "CurrentDb can't be null");
            List<KeyValuePair<string, ListSortDirection>> fieldAndSortDirectionPairs = GetFieldAndSortDirectionList(propertyNameAndSortDirectionPairs);
            // Each name in propertiesNames goes through the same property-to-column mapping as the
            // sort keys, and the resulting columns are what searchText is filtered against.
            List<string> propertiesFieldsNames = GetFieldsNames(propertiesNames);
            DataTable dt = null;
            try
            {
                using (DbConnection conn = _currentDb.OpenConnection())
                {                    
                    using (DbCommand cmd = DbCommandFactory.SelectAllFilterAndOrderBy(conn, ContactTableSchema.TableName, fieldAndSortDirectionPairs, searchText, propertiesFieldsNames))
                    {
                        dt = CurrentDb.GetDataTable(cmd);
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError(ex.Message);
                throw;
            }

            return GetContactList(dt, lastSelectedContactID, out newSelectedIndex);
        }


        private static List<string> GetFieldsNames(IList<string> propertiesNames)
        {
            List<string> fieldsNames = new List<string>();
            foreach (string propertyName in propertiesNames)
            {
                fieldsNames.Add(PropertyName2FieldName(propertyName));
            }
            return fieldsNames;
        }

        /// <summary>
        /// Get a fieldValueList from the contact
        /// </summary>
        /// <param name="contact"></param>
        private static Dictionary<string, object> GetFieldValueList(Contact contact)
        {
            // ContactID is left out because callers pass it separately as the key pair for the
            // insert or update builders.
            var fieldValueList = new Dictionary<string, object>();

            fieldValueList[ContactTableSchema.TitleField.Name] = contact.Title;
            fieldValueList[ContactTableSchema.FirstNameField.Name] = contact.FirstName;
            fieldValueList[ContactTableSchema.LastNameField.Name] = contact.LastName;
            fieldValueList[ContactTableSchema.MiddleNameField.Name] = contact.MiddleName;
            fieldValueList[ContactTableSchema.EmailAddressField.Name] = contact.EmailAddress;
            fieldValueList[ContactTableSchema.Address1Field.Name] = contact.Address1;
            fieldValueList[ContactTableSchema.Address2Field.Name] = contact.Address2;
            fieldValueList[ContactTableSchema.CityField.Name] = contact.City;
            fieldValueList[ContactTableSchema.StateProvinceField.Name] = contact.StateProvince;
            fieldValueList[ContactTableSchema.ZipPostalCodeField.Name] = contact.ZipPostalCode;
            fieldValueList[ContactTableSchema.CountryField.Name] = contact.Country;
            fieldValueList[ContactTableSchema.PhoneField.Name] = contact.Phone;
            fieldValueList[ContactTableSchema.MobileField.Name] = contact.Mobile;
            fieldValueList[ContactTableSchema.FaxField.Name] = contact.Fax;
            fieldValueList[ContactTableSchema.OfficeField.Name] = contact.OfficePhone;
            fieldValueList[ContactTableSchema.NotesField.Name] = contact.Notes;

            return fieldValueList;
        }



        private static Contact ContactFromDataRow(DataRow row)
        {
            Contact contact = new Contact();
            // Columns are read by literal name rather than through ContactTableSchema, so these
            // strings must agree with the schema's field names; OfficePhone is read from the
            // "Office" column.
            contact.ContactID = (int)row["ContactID"];
            contact.Title = DbDataType.DbValue2String(row["Title"]);
            contact.FirstName = DbDataType.DbValue2String(row["FirstName"]);
            contact.LastName = DbDataType.DbValue2String(row["LastName"]);
            contact.MiddleName = DbDataType.DbValue2String(row["MiddleName"]);
            contact.EmailAddress = DbDataType.DbValue2String(row["EmailAddress"]);
            contact.Address1 = DbDataType.DbValue2String(row["Address1"]);
            contact.Address2 = DbDataType.DbValue2String(row["Address2"]);
            contact.City = DbDataType.DbValue2String(row["City"]);
            contact.StateProvince = DbDataType.DbValue2String(row["StateProvince"]);
            contact.ZipPostalCode = DbDataType.DbValue2String(row["ZipPostalCode"]);
            contact.Country = DbDataType.DbValue2String(row["Country"]);
            contact.Phone = DbDataType.DbValue2String(row["Phone"]);
            contact.Mobile = DbDataType.DbValue2String(row["Mobile"]);
            contact.Fax = DbDataType.DbValue2String(row["Fax"]);
            contact.OfficePhone = DbDataType.DbValue2String(row["Office"]);
            contact.Notes = DbDataType.DbValue2String(row["Notes"]);
            return contact;
        }


        /// <summary>
        /// Select the contact by the contactID, a Ann assert error will throw if the id is not unique
        /// </summary>
        /// <param name="contactID"></param>
        /// <returns></returns>
        public static Contact SelectContactByID(int contactID)
        {
            // This goes through GetContactList, so the contact comes back with its reminder
            // events, at the cost of reading the whole reminder and schedule tables.
            ContactList contacts = SelectContactsByField(ContactTableSchema.ContactIDField.Name, contactID);
            // Zero or several matches fail this assertion before contacts[0] is read.
            ErrorAssert.IsTrue(contacts.Count == 1, "one id must have on record");           
            
            return contacts[0];
        }

        private static ContactList SelectContactsByField(string fieldName, object fieldValue)
        {
            DataTable dt = null;
            using (DbConnection conn = _currentDb.OpenConnection())
            {                
                // Filters one column with op_equal, and fieldValue is handed to the factory as
                // given.
                using (DbCommand cmd = DbCommandFactory.SelectByField(conn, ContactTableSchema.TableName, fieldName, DbCommandFactory.op_equal, fieldValue))
                {
                    dt = CurrentDb.GetDataTable(cmd);                    
                }
            }
            return GetContactList(dt);
        }
    }
}
