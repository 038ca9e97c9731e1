// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which is not served and does not run
// here. It holds only what the address book's data layer calls and hands every statement, unchanged,
// to SQLite through Microsoft.Data.Sqlite. Values are read back in the CLR types that SQL Server
// Compact gives for the declared column types (integer -> Int32, bit -> Boolean, datetime -> DateTime).
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() { return new SqlCeConnection(); }
        public override DbCommand CreateCommand() { return new SqlCeCommand(); }
        /// <summary>
        /// Parameters come out as SqliteParameter objects, where SQL Server Compact gives
        /// SqlCeParameter.
        /// </summary>
        public override DbParameter CreateParameter() { return new SqliteParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqlCeDataAdapter(); }
    }

    /// <summary>
    /// Adds nothing to DbDataAdapter, so it has none of the SqlCe-typed commands that SQL Server
    /// Compact's adapter has.
    /// </summary>
    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
    }

    /// <summary>Creates the database file named by the connection string.</summary>
    public sealed class SqlCeEngine
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString) { _connectionString = connectionString; }

        public void CreateDatabase()
        {
            string file = SqlCeConnection.ToSqlite(_connectionString).DataSource;
            // An existing file throws IOException here, where SQL Server Compact throws
            // SqlCeException.
            if (File.Exists(file))
                throw new IOException("The database file already exists: " + file);
            // Opening the connection makes an empty SQLite file, not a SQL Server Compact one,
            // because Microsoft.Data.Sqlite creates a missing file by default.
            using (SqliteConnection conn = new SqliteConnection(SqlCeConnection.ToSqlite(_connectionString).ConnectionString))
                conn.Open();
        }
    }

    public sealed class SqlCeConnection : DbConnection
    {
        static SqlCeConnection()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
        }

        private readonly SqliteConnection _inner = new SqliteConnection();
        private string _connectionString = "";
        internal SqlCeTransaction Transaction;

        internal SqliteConnection Inner { get { return _inner; } }

        /// <summary>Keeps the data source only: SQLite here has no encryption to take a password.</summary>
        internal static SqliteConnectionStringBuilder ToSqlite(string connectionString)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder();
            given.ConnectionString = connectionString;
            SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
            object source;
            if (given.TryGetValue("Data Source", out source))
                sqlite.DataSource = (string)source;
            return sqlite;
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value ?? "";
                _inner.ConnectionString = ToSqlite(_connectionString).ConnectionString;
            }
        }
        public override string Database { get { return _inner.Database; } }
        public override string DataSource { get { return _inner.DataSource; } }
        public override string ServerVersion { get { return _inner.ServerVersion; } }
        public override ConnectionState State { get { return _inner.State; } }
        public override void ChangeDatabase(string databaseName) { _inner.ChangeDatabase(databaseName); }

        public override void Open()
        {
            // A missing file throws InvalidOperationException here, where SQL Server Compact
            // throws SqlCeException. Without this check, SQLite would quietly create an empty
            // file.
            if (!File.Exists(DataSource))
                throw new InvalidOperationException("The database file cannot be found: " + DataSource);
            _inner.Open();
        }

        public override void Close() { _inner.Close(); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // SQLite always runs the transaction as Serializable. The level asked for is only
            // reported back by IsolationLevel.
            Transaction = new SqlCeTransaction(this, _inner.BeginTransaction(IsolationLevel.Serializable), isolationLevel);
            return Transaction;
        }

        protected override DbCommand CreateDbCommand() { return new SqlCeCommand { Connection = this }; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;
        private readonly IsolationLevel _level;
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner, IsolationLevel level)
        {
            _connection = connection;
            Inner = inner;
            _level = level;
        }

        public override IsolationLevel IsolationLevel { get { return _level; } }
        protected override DbConnection DbConnection { get { return _connection; } }
        public override void Commit() { Inner.Commit(); _connection.Transaction = null; }
        public override void Rollback() { Inner.Rollback(); _connection.Transaction = null; }
    }

    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand _inner = new SqliteCommand();
        private SqlCeConnection _connection;

        public override string CommandText { get { return _inner.CommandText; } set { _inner.CommandText = value; } }
        public override int CommandTimeout { get { return _inner.CommandTimeout; } set { _inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return _inner.CommandType; } set { _inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return _inner.UpdatedRowSource; } set { _inner.UpdatedRowSource = value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _inner.Parameters; } }
        /// <summary>
        /// A transaction set on the command is kept but never used; Bound takes the connection's
        /// open transaction instead.
        /// </summary>
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set
            {
                _connection = (SqlCeConnection)value;
                _inner.Connection = _connection == null ? null : _connection.Inner;
            }
        }

        public override void Cancel() { _inner.Cancel(); }
        public override void Prepare() { _inner.Prepare(); }
        protected override DbParameter CreateDbParameter() { return _inner.CreateParameter(); }

        /// <summary>A command runs inside its connection's open transaction, as SQL Server Compact lets it.</summary>
        private SqliteCommand Bound()
        {
            _inner.Transaction = _connection.Transaction == null ? null : _connection.Transaction.Inner;
            return _inner;
        }

        public override int ExecuteNonQuery() { return Bound().ExecuteNonQuery(); }
        public override object ExecuteScalar() { return Bound().ExecuteScalar(); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new SqlCeDataReader(Bound().ExecuteReader(behavior));
        }
    }

    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;

        internal SqlCeDataReader(SqliteDataReader inner) { _inner = inner; }

        private string Declared(int ordinal) { return (_inner.GetDataTypeName(ordinal) ?? "").ToLowerInvariant(); }

        /// <summary>
        /// Only declared names starting with "integer", plus "bit" and "datetime", are mapped. A
        /// column declared int or smallint comes back as SQLite gives it, Int64, where SQL Server
        /// Compact gives Int32 or Int16. A uniqueidentifier column comes back as its stored text or
        /// bytes rather than Guid.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            string type = Declared(ordinal);
            if (type.StartsWith("integer")) return typeof(int);
            if (type == "bit") return typeof(bool);
            if (type == "datetime") return typeof(DateTime);
            return _inner.GetFieldType(ordinal);
        }

        public override object GetValue(int ordinal)
        {
            if (_inner.IsDBNull(ordinal)) return DBNull.Value;
            Type type = GetFieldType(ordinal);
            if (type == typeof(int)) return _inner.GetInt32(ordinal);
            if (type == typeof(bool)) return _inner.GetBoolean(ordinal);
            if (type == typeof(DateTime)) return _inner.GetDateTime(ordinal);
            return _inner.GetValue(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return _inner.Depth; } }
        public override int FieldCount { get { return _inner.FieldCount; } }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _inner.IsClosed; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override bool GetBoolean(int ordinal) { return _inner.GetBoolean(ordinal); }
        public override byte GetByte(int ordinal) { return _inner.GetByte(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override char GetChar(int ordinal) { return _inner.GetChar(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }
        public override DateTime GetDateTime(int ordinal) { return _inner.GetDateTime(ordinal); }
        public override decimal GetDecimal(int ordinal) { return _inner.GetDecimal(ordinal); }
        public override double GetDouble(int ordinal) { return _inner.GetDouble(ordinal); }
        public override float GetFloat(int ordinal) { return _inner.GetFloat(ordinal); }
        public override Guid GetGuid(int ordinal) { return _inner.GetGuid(ordinal); }
        public override short GetInt16(int ordinal) { return _inner.GetInt16(ordinal); }
        public override int GetInt32(int ordinal) { return _inner.GetInt32(ordinal); }
        public override long GetInt64(int ordinal) { return _inner.GetInt64(ordinal); }
        public override string GetName(int ordinal) { return _inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public override string GetString(int ordinal) { return _inner.GetString(ordinal); }
        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
        public override bool NextResult() { return _inner.NextResult(); }
        public override bool Read() { return _inner.Read(); }
        public override System.Collections.IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override DataTable GetSchemaTable() { return _inner.GetSchemaTable(); }
        public override void Close() { _inner.Close(); }
    }
}
