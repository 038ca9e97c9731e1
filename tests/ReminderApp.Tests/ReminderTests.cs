/*
 * Runs the reminder layer end to end against a fresh database in each test. Contacts with birthday
 * reminder events are stored through ContactDao, and ReminderTaskProvider turns the reminders due
 * by today into tasks. The tests then complete or synchronize those tasks and check the result
 * against what ContactEventReminderDao reads back. NewContact's RepeatTimes of 1 gives a reminder
 * that fires once, and -1 gives one that moves on a year each time. Further tests cover the
 * listener event of BatchInsert, how advance alerts become monthly trigger data, and reading a
 * startup culture from a per-caller registry key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Telranix.AddressBook;
using Telranix.AddressBook.DataLayer.BusinessObject;
using Telranix.AddressBook.DataLayer.DataObject;
using Telranix.AddressBook.DataLayer.Schedule;
using Telranix.ReminderApp;
using Xunit;

namespace ReminderApp.Tests
{
    public class ReminderTests
    {
        /// <summary>
        /// Set when the class is first used; birthdays are built as Today minus whole years so that
        /// they fall due on today's date.
        /// </summary>
        static readonly DateTime Today = DateTime.Now.Date;

        /// <summary>
        /// Tasks from ReminderTaskProvider are cast to ReminderTask and their event target to
        /// Contact, so this throws for any task of another kind.
        /// </summary>
        static string Name(ITask task)
        {
            return ((Contact)((ReminderTask)task).ReminderEvent.TargetObj).FirstName;
        }

        [Fact]
        public void DueBirthdayBecomesTaskAndIsDeletedAfterItsLastTime()
        {
            string file = TestDb.Open();
            // Ann's birthday falls today and Bob's 40 days later, and each reminder is set to fire
            // once.
            ContactDao.Insert(TestDb.NewContact("Ann", Today.AddYears(-30), 1));
            ContactDao.Insert(TestDb.NewContact("Bob", Today.AddDays(40).AddYears(-30), 1));
            Assert.True(File.Exists(file));

            ITaskProvider provider = new ReminderTaskProvider();
            List<ITask> tasks = provider.Tasks;
            // Only reminders due by today become tasks, so Bob's reminder, 40 days out, produces
            // none.
            Assert.Equal(new[] { "Ann" }, tasks.Select(Name));
            ITask task = tasks[0];
            Assert.True(task.HasNextTime);

            // Completing a single-repeat task uses up its last time: it reports no next time, the
            // provider yields no task, and no reminder row for that contact remains within the
            // next two years.
            task.OnTaskComplete();
            Assert.False(task.HasNextTime);
            Assert.Empty(provider.Tasks);
            Assert.Empty(ContactEventReminderDao.GetRemindersTillDate(Today.AddYears(2)).Where(r => r.ContactID == ((ReminderTask)task).ReminderEvent.ContactID));
        }

        [Fact]
        public void RepeatingReminderMovesToNextYearWhenDone()
        {
            TestDb.Open();
            // RepeatTimes -1: completing the task moves the trigger a year on instead of deleting
            // it, so nothing is due today and the only reminder within a year falls on today's
            // date next year.
            ContactDao.Insert(TestDb.NewContact("Ann", Today.AddYears(-30), -1));
            ITask task = ((ITaskProvider)new ReminderTaskProvider()).Tasks.Single();

            task.OnTaskComplete();
            Assert.True(task.HasNextTime);
            Assert.Empty(ContactEventReminderDao.GetRemindersTillDate(Today));
            ReminderEvent next = ContactEventReminderDao.GetRemindersTillDate(Today.AddYears(1)).Single();
            Assert.Equal(Today.AddYears(1).Date, next.Trigger.OcurrsWhen.Value.Date);
        }

        [Fact]
        public void UpdateAndDeleteOfContactCarryItsReminders()
        {
            TestDb.Open();
            Contact contact = TestDb.NewContact("Ann", Today.AddYears(-30), -1);
            ContactDao.Insert(contact);
            contact.LastName = "Jones";
            // Moving the event date 10 days later must move the stored reminder too: nothing is
            // due today and one reminder is due within 10 days, so Update rewrites reminder rows
            // along with the contact.
            contact.ReminderEvents[0].EventDate = Today.AddDays(10).AddYears(-30);
            ContactDao.Update(contact);

            Assert.Equal("Jones", ContactDao.SelectContactByID(contact.ContactID).LastName);
            Assert.Empty(ContactEventReminderDao.GetRemindersTillDate(Today));
            Assert.Single(ContactEventReminderDao.GetRemindersTillDate(Today.AddDays(10)));

            // Deleting the contact must also delete its reminders, checked two years ahead.
            ContactDao.Delete(contact);
            Assert.Empty(ContactDao.GetAllContacts());
            Assert.Empty(ContactEventReminderDao.GetRemindersTillDate(Today.AddYears(2)));
        }

        [Fact]
        public void BatchInsertTellsListenersOnlyOfStoredContacts()
        {
            TestDb.Open();
            List<string> heard = new List<string>();
            // Bob's name is recorded before the listener throws, so the final comparison requires
            // both Ann and Bob to be stored: each contact is written before InsertContactEvent
            // fires for it, and a listener's exception comes out of BatchInsert.
            ContactDao.ContactDaoEventHandler listener = c => { heard.Add(c.FirstName); if (c.FirstName == "Bob") throw new InvalidOperationException(); };
            ContactDao.InsertContactEvent += listener;
            try
            {
                Assert.Throws<InvalidOperationException>(() => ContactDao.BatchInsert(new[] { new Contact { FirstName = "Ann" }, new Contact { FirstName = "Bob" } }, null));
            }
            finally { ContactDao.InsertContactEvent -= listener; }
            Assert.Equal(heard, ContactDao.GetAllContacts().Select(c => c.FirstName).OrderBy(n => n));
        }

        [Fact]
        public void EditingContactKeepsItsRemindersAndTheirSnooze()
        {
            TestDb.Open();
            ITaskProvider provider = new ReminderTaskProvider();
            Contact ann = TestDb.NewContact("Ann", Today.AddYears(-30), -1);
            ContactDao.Insert(ann);
            List<ITask> scheduled = provider.Tasks;
            ReminderTask task = (ReminderTask)scheduled.Single();
            Guid guid = task.ReminderEvent.GUID;
            // The reminder is put into snooze by hand, with its trigger one snooze interval from
            // now, before the task is completed.
            task.ReminderEvent.InSnoozing = true;
            task.ReminderEvent.Trigger.OcurrsWhen = DateTime.Now.Add(task.ReminderEvent.SnoozeInterval);
            ((ITask)task).OnTaskComplete();

            ann.Phone = "555-0100";
            ContactDao.Update(ann);
            // After an edit that leaves the reminder itself unchanged, synchronizing with nothing
            // running must keep the same task object, its snooze state and the reminder's GUID in
            // the database.
            provider.SynchronizeTasks(scheduled, new List<ITask>());

            Assert.Same(task, scheduled.Single());
            Assert.True(task.ReminderEvent.InSnoozing);
            Assert.Equal(guid, ContactEventReminderDao.GetRemindersTillDate(Today).Single().GUID);
        }

        [Fact]
        public void SynchronizeAddsNewRemovesFinishedAndMarksRunningTasks()
        {
            TestDb.Open();
            ITaskProvider provider = new ReminderTaskProvider();
            ContactDao.Insert(TestDb.NewContact("Ann", Today.AddYears(-30), -1));
            Contact bob = TestDb.NewContact("Bob", Today.AddYears(-30), -1);
            ContactDao.Insert(bob);
            List<ITask> scheduled = provider.Tasks;
            ITask ann = scheduled.Single(t => Name(t) == "Ann");
            ITask bobTask = scheduled.Single(t => Name(t) == "Bob");

            ((ReminderTask)ann).ReminderEvent.SnoozeInterval = TimeSpan.FromMinutes(1);
            // Ann's task now differs from her stored reminder in its snooze interval, Bob's
            // contact is deleted while his task is passed as running, and Cid is new.
            ContactDao.Delete(bob);
            ContactDao.Insert(TestDb.NewContact("Cid", Today.AddYears(-30), -1));
            // Synchronizing replaces Ann's stale task with a fresh one and adds Cid. It keeps
            // Bob's running task but marks it to end when finished, with no next time. The sorted
            // names therefore still include Ann, through her new task.
            provider.SynchronizeTasks(scheduled, new List<ITask> { bobTask });

            Assert.DoesNotContain(ann, scheduled);
            Assert.Contains(bobTask, scheduled);
            Assert.True(((ReminderTask)bobTask).SuicideOnFinish);
            Assert.False(bobTask.HasNextTime);
            bobTask.OnTaskComplete();
            Assert.Equal(new[] { "Ann", "Bob", "Cid" }, scheduled.Select(Name).OrderBy(n => n));
        }

        [Fact]
        public void EventChangedWhileItsTaskRunsIsReplacedOnce()
        {
            TestDb.Open();
            ITaskProvider provider = new ReminderTaskProvider();
            ContactDao.Insert(TestDb.NewContact("Ann", Today.AddYears(-30), -1));
            List<ITask> scheduled = provider.Tasks;
            List<ITask> running = new List<ITask>(scheduled);
            ((ReminderTask)running[0]).ReminderEvent.SnoozeInterval = TimeSpan.FromMinutes(1);

            // The edited snooze interval makes the running task stale. The first call adds one
            // replacement and marks the original to end when finished, and the second call must
            // not add another, which leaves exactly two tasks.
            provider.SynchronizeTasks(scheduled, running);
            provider.SynchronizeTasks(scheduled, running);
            Assert.Equal(2, scheduled.Count);
            Assert.True(((ReminderTask)running[0]).SuicideOnFinish);
        }

        /// <summary>
        /// Builds a standalone birthday reminder with the given number of days' advance and returns
        /// the trigger that GenerateTrigger makes from it.
        /// </summary>
        static Trigger AdvanceTrigger(DateTime eventDate, int days)
        {
            ReminderEvent reminder = new ReminderEvent("Birthday") { EventDate = eventDate, InAdvanceDays = TimeSpan.FromDays(days) };
            reminder.GenerateTrigger();
            return reminder.Trigger;
        }

        [Fact]
        public void AdvanceAlertKeepsCalendarOrderAndMovesToTodayInAnyYear()
        {
            // An event tomorrow with 3 days' advance has its alert day two days in the past, and
            // the trigger is expected to occur today rather than a year later.
            Assert.Equal(Today, AdvanceTrigger(Today.AddDays(1).AddYears(-30), 3).OcurrsWhen.Value.Date);
            // Ten days before the 5th of January is the 26th of December, so the monthly data
            // holds months 1 and 12 with days 5 and 26, paired in that order.
            Trigger january = AdvanceTrigger(new DateTime(1990, 1, 5), 10);
            Assert.Equal(new[] { 1, 12 }, january.MonthlyData.Months);
            Assert.Equal(new[] { "5", "26" }, january.MonthlyData.DaysOfMonth);
            // One day before the 1st of March falls in February, and the months come out in
            // ascending order as 2 and 3.
            Assert.Equal(new[] { 2, 3 }, AdvanceTrigger(new DateTime(1992, 3, 1), 1).MonthlyData.Months);
        }

        [Fact]
        public void StartupCultureIsReadFromTheCallersKey()
        {
            // A fresh subkey name under ExternalSettingManager.RegistryPath means no value left by
            // another run can be read.
            string key = "test-" + Guid.NewGuid().ToString("N");
            using (RegistryKey settings = Registry.CurrentUser.CreateSubKey(ExternalSettingManager.RegistryPath + "\\" + key))
                settings.SetValue(ExternalSettingManager.StartupCultureKey, "fr-FR");
            ExternalSettingType type;
            object value;

            Assert.True(ExternalSettingManager.Get(key, ExternalSettingManager.StartupCultureKey, out type, out value));
            Assert.Equal(ExternalSettingType.String, type);
            Assert.Equal("fr-FR", value);
            // A caller key that does not exist gives false and leaves the type Undefined.
            Assert.False(ExternalSettingManager.Get(key + "x", ExternalSettingManager.StartupCultureKey, out type, out value));
            Assert.Equal(ExternalSettingType.Undefined, type);
        }
    }
}
