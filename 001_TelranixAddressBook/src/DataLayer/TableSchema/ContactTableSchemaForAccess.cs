/*
 * Exposes the fixed contacts table name as a read-only property.
 */
namespace Telranix.AddressBook.DataLayer.TableSchema
{
    internal static class ContactTableSchemaForAccess
    {
        public static string TableName { get { return "Contacts"; } }
    }
}
