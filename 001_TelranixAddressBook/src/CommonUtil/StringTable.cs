/*
 * Looks up strings either in the application's resources or in a separate resource dictionary
 * taken from a XAML page, which the static constructor loads and ReloadStringTable loads again.
 * Both lookups swallow any exception and return null, so a missing key, a failed load and a
 * non-string value all look the same to callers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.AddressBook.CommonUtil
{
    /// <summary>
    /// find strings from app resource
    /// </summary>
    public static class StringTable
    {
        public static void ReloadStringTable()
        {
            LoadStringTable();
        }

        public static string ExternalFind(string key)
        {
            try
            {
                if (null != _rdStrings)
                {
                    // A stored value that isn't a string also comes back as null because of the as
                    // cast.
                    return _rdStrings[key] as string;
                }
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        public static string Find(string key)
        {
            try
            {
               return Application.Current.FindResource(key) as string;
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        private static void LoadStringTable()
        {
            try
            {
                Page page = 
                    (Page)Application.LoadComponent(new Uri("AddressBook;component/StringTable.xaml", UriKind.Relative));

                _rdStrings = page.Resources;
            }
            catch (System.Exception)
            {
            }
        }

        private static ResourceDictionary _rdStrings;
        static StringTable()
        {
            LoadStringTable();
        }
    }
}
