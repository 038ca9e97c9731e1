/*
 * FieldList is a DbField list that also carries a primary-key constraint name and key column,
 * matching GetBuildTableCommandText's parameters; DbDataType holds SQL type strings for column
 * definitions and converts database values, mapping DBNull.Value to null.
 */
using System;
using System.Collections.Generic;
using Telranix.AddressBook.CommonUtil;
using System.Data.SqlServerCe;

namespace Telranix.AddressBook.DataLayer.Helper
{
    class FieldList : List<DbField>
    {
        private string _primaryKeyName;
        private string _primaryKeyFieldName;

        public string PrimaryKeyName { get { return _primaryKeyName; } set { _primaryKeyName = value; } }
        public string PrimaryKeyFieldName { get { return _primaryKeyFieldName; } set { _primaryKeyFieldName = value; } }
    }

    static class DbDataType
    {
        public static string IntNotNull = "integer NOT NULL";
        public static string Integer = "integer";
        public static string DateTime = "datetime";
        public static string Nvarchar = "nvarchar";
        public static string Bit = "bit";
        public static string Ntext = "ntext";

        public static string DbValue2String(object obj)
        {
            if (obj == DBNull.Value)
                return null;

            // Any non-string value other than DBNull makes this cast throw InvalidCastException.
            return (string)obj;
        }

        public static Int32? DbValue2Int(object obj)
        {
            if (obj == DBNull.Value)
                return null;

            // Convert.ToInt32 takes any convertible value; for example, a long 7 becomes 7.
            return Convert.ToInt32(obj);
        }
    }
}
