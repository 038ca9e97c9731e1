/*
 * Maps a null string to "" and returns any other string, empty included, unchanged.
 */
namespace Telranix.AddressBook.DataLayer.BusinessObject
{
    class ValueConvertHelper
    {
        internal static string NullToEmptyString(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value;
        }
    }
}
