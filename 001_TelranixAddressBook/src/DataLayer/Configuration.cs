/*
 * Builds file paths under the user's local application-data folder, one level for the configured
 * company name and one for the product name, for the database file and the user profile XML.
 */
using System;
using System.Windows;
using System.Data.SqlServerCe;

using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.DataLayer
{
    public class Configuration
    {
        public static string AddressBookDBFilePath
        {
            get
            {
                return System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.LocalApplicationData) +
                "\\" + Telranix.AddressBook.Properties.Settings.Default.CompanyName +
                "\\" + Telranix.AddressBook.Properties.Settings.Default.ProductName;
            }
        }

        public static string AddressBookDBFileName
        {
            get
            {
                // Adds a backslash and the configured database file name to the folder from
                // AddressBookDBFilePath.
                return AddressBookDBFilePath + "\\" + Telranix.AddressBook.Properties.Settings.Default.DatabaseFileName;
            }
        }

        public static string UserProfileFileName
        {
            get
            {
                // Repeats the folder logic of AddressBookDBFilePath instead of calling it, so a
                // change there must be copied here to keep both files in one folder.
                string dbFilePath = System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.LocalApplicationData) +
                "\\" + Telranix.AddressBook.Properties.Settings.Default.CompanyName +
                "\\" + Telranix.AddressBook.Properties.Settings.Default.ProductName;

                return dbFilePath + "\\UserProfile.xml";
            }
        }
    }
}
