using System.Data.Common;

namespace Telranix.AddressBook.DataLayer
{
    /// <summary>
    /// One kind of database under Db: its provider, its connection string, and the making and
    /// removal of the database itself.
    /// </summary>
    public interface IDbImp
    {
        DbProviderFactory GetDbProviderFactory();
        void CreateDataBase();
        string GetConnectionString();
        void DeleteDataBase();
    }
}
