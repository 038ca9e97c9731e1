/*
 * Initializes the reminder data-access class, then points three data-access classes at one shared
 * Db.
 */
namespace Telranix.AddressBook.DataLayer.DataObject
{
    public static class DataObjectManager
    {
        public static void Initialize(Db db)
        {
            ContactEventReminderDao.Initialize();

            ContactDao.CurrentDb = db;
            ContactEventReminderDao.CurrentDb = db;
            ScheduleDao.CurrentDb = db;
        }
    }
}
