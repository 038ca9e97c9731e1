/*
 * Gives the reminder tests a new database file in the temp folder for each test and builds unsaved
 * contacts with one birthday reminder. Parallel test runs are turned off for the assembly, since
 * the tests share static DAO state, registry keys and fixed folders.
 */
using System;
using System.IO;
using Telranix.AddressBook.DataLayer;
using Telranix.AddressBook.DataLayer.BusinessObject;
using Telranix.AddressBook.DataLayer.DataObject;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ReminderApp.Tests
{
    /// <summary>A fresh address book database in a new file, as the reminder program opens it.</summary>
    static class TestDb
    {
        public static string Open()
        {
            string file = Path.Combine(Path.GetTempPath(), "ab-" + Guid.NewGuid().ToString("N") + ".sdf");
            DataObjectManager.Initialize(new Db(new SqlCeDbImp(new SqlCeDbImp.ConnectionInfo(file, ""))));
            return file;
        }

        /// <summary>
        /// RepeatTimes is passed through as given, and the ten-minute snooze interval gives tests a
        /// value to change when they make an event stale.
        /// </summary>
        public static Contact NewContact(string first, DateTime eventDate, int repeatTimes)
        {
            Contact contact = new Contact { FirstName = first, LastName = "Smith" };
            ReminderEvent reminderEvent = new ReminderEvent("Birthday");
            reminderEvent.EventDate = eventDate;
            reminderEvent.RepeatTimes = repeatTimes;
            reminderEvent.SnoozeInterval = TimeSpan.FromMinutes(10);
            contact.ReminderEvents.Add(reminderEvent);
            return contact;
        }
    }
}
