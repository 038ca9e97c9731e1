/*
 * Wraps a database implementation object. The constructor takes a provider factory from it and
 * creates the database; later calls build connections from that factory and the implementation's
 * connection string, or fill DataTables through a data adapter. DeleteDatabase removes the
 * database and clears the implementation. After that, CreateConnection, OpenConnection,
 * DeleteDatabase and GetDataTable all throw DatabaseNotExistException, so a new Db is needed.
 */
using System.Data.Common;
using System.Data;

using Telranix.AddressBook.CommonUtil;
using Telranix.AddressBook.DataLayer.TableSchema;
using Telranix.AddressBook.DataLayer.Exceptions;

namespace Telranix.AddressBook.DataLayer
{
    public class Db
    {
        private IDbImp _dbImp;
        private DbProviderFactory _providerFactory = null;

        public Db(IDbImp dbImp)
        {
            _dbImp = dbImp;

            // The check follows the assignment, so a null argument throws before any factory is
            // fetched or database created.
            if (null == _dbImp)
            {
                throw new DatabaseException("dbImp can't be null");
            }

            _providerFactory = _dbImp.GetDbProviderFactory();

            // Virtual call in a constructor: an override runs before the derived class's own
            // constructor body.
            CreateDatabase();
        }

        protected virtual void CreateDatabase()
        {
            _dbImp.CreateDataBase();
        }

        public DbConnection CreateConnection()
        {
            if (null == _dbImp)
            {
                throw new DatabaseNotExistException("dbImp has been set to null by DeleteDatabase(). Create another instance of Db to access a database.");
            }

            DbConnection conn = _providerFactory.CreateConnection();
            conn.ConnectionString = _dbImp.GetConnectionString();

            return conn;
        }

        public DbConnection OpenConnection()
        {
            DbConnection conn = CreateConnection();
            // The connection is returned open, and the caller is responsible for closing or
            // disposing it.
            conn.Open();

            return conn;
        }

        public void DeleteDatabase()
        {
            if (null == _dbImp)
            {
                throw new DatabaseNotExistException("dbImp has been set to null by previous DeleteDatabase()");
            }

            _dbImp.DeleteDataBase();

            _dbImp = null;
        }

        /// <summary>
        /// get DataTable from database
        /// </summary>
        /// <param name="cmd">DbCommand</param>
        internal DataTable GetDataTable(DbCommand cmd)
        {
            if (null == _dbImp)
            {
                throw new DatabaseNotExistException("dbImp has been set to null by previous DeleteDatabase()");
            }

            ErrorAssert.NotNull(cmd, "cmd can't be null");

            using (DbDataAdapter adapter = _providerFactory.CreateDataAdapter())
            {
                adapter.SelectCommand = cmd;

                DataTable dt = new DataTable();
                adapter.Fill(dt);

                return dt;
            }
        }
    }
}
