using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;
using Telranix.AddressBook.DataLayer.Helper;
using Telranix.AddressBook.DataLayer.TableSchema;

namespace Telranix.AddressBook.DataLayer
{
    /// <summary>
    /// The address book database in one SQL Server Compact file.
    /// </summary>
    public class SqlCeDbImp : IDbImp
    {
        public class ConnectionInfo
        {
            private readonly string _fileName;
            private readonly string _password;

            public ConnectionInfo(string fileName, string password)
            {
                _fileName = fileName;
                _password = password;
            }

            public string FileName { get { return _fileName; } }
            public string Password { get { return _password; } }
        }

        private readonly ConnectionInfo _info;

        public SqlCeDbImp(ConnectionInfo info)
        {
            _info = info;
        }

        public DbProviderFactory GetDbProviderFactory()
        {
            return SqlCeProviderFactory.Instance;
        }

        public string GetConnectionString()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder["Data Source"] = _info.FileName;
            if (!string.IsNullOrEmpty(_info.Password))
                builder["Password"] = _info.Password;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Makes the file and its tables when the file is missing; an existing file is kept as it is.
        /// </summary>
        public void CreateDataBase()
        {
            if (File.Exists(_info.FileName))
                return;
            new SqlCeEngine(GetConnectionString()).CreateDatabase();
            using (DbConnection conn = GetDbProviderFactory().CreateConnection())
            {
                conn.ConnectionString = GetConnectionString();
                conn.Open();
                CreateTable(conn, ContactTableSchema.TableName, ContactTableSchema.FieldList, ContactTableSchema.IndexList);
                CreateTable(conn, ContactEventReminderTableSchema.TableName, ContactEventReminderTableSchema.FieldList, ContactEventReminderTableSchema.IndexList);
                CreateTable(conn, ScheduleTableSchema.TableName, ScheduleTableSchema.FieldList, ScheduleTableSchema.IndexList);
            }
        }

        private static void CreateTable(DbConnection conn, string tableName, FieldList fields, List<DbIndex> indexes)
        {
            Execute(conn, DbCommandFactory.GetBuildTableCommandText(tableName, fields, fields.PrimaryKeyName, fields.PrimaryKeyFieldName));
            foreach (DbIndex index in indexes)
                Execute(conn, DbCommandFactory.GetBuildIndexCommandText(tableName, index));
        }

        private static void Execute(DbConnection conn, string sql)
        {
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        public void DeleteDataBase()
        {
            File.Delete(_info.FileName);
        }
    }
}
