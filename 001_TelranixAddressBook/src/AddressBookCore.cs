namespace Telranix.AddressBook
{
    public static class AddressBookCore
    {
        /// <summary>Named event that the running reminder program holds, one copy at a time.</summary>
        public const string REMINDER_APP_EVENT_NAME = "TelranixReminderApp";
        /// <summary>Named event that another process sets to make the reminder program quit.</summary>
        public const string REMINDER_APP_TERMINATE = "TelranixReminderAppTerminate";
    }
}
