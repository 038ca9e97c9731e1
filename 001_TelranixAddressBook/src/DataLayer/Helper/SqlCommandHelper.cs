/*
 * Computes the next integer ID for a column of a table, using the command that
 * DbCommandFactory.SelectMaxID builds.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace Telranix.AddressBook.DataLayer.Helper
{
    class SqlCommandHelper
    {
        internal static int GetNewID(DbConnection connection, string tableName, string fieldName)
        {
            DbCommand command = DbCommandFactory.SelectMaxID(connection, tableName, fieldName);
            object result = command.ExecuteScalar();
            // A DBNull scalar yields 0. Otherwise the scalar plus one is returned, so 41 gives 42.
            return result == DBNull.Value ? 0 : Convert.ToInt32(result) + 1;
        }
    }
}
