/*
 * Two immutable value types describe schema items by name: DbField pairs a field name with its
 * type text, and DbIndex pairs an index name with a field name.
 */
using System.Data.SqlServerCe;
using System;
using Telranix.AddressBook.CommonUtil;

namespace Telranix.AddressBook.DataLayer.Helper
{
    /// <summary>
    /// Both fields are readonly and set only by the constructor; default(DbField) leaves Name and
    /// Type null.
    /// </summary>
    internal struct DbField
    {
        readonly private string _name;
        readonly private string _type;

        public DbField(string inName, string inType)
        {
            _name = inName;
            _type = inType;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
        }        
    }


    internal struct DbIndex
    {
        readonly private string _name;
        readonly private string _fieldName;

        public DbIndex(string name, string fieldName)
        {
            _name = name;
            _fieldName = fieldName;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Nothing is stored for this; every DbIndex reports the constant "Index".
        /// </summary>
        public string Type
        {
            get
            {
                return "Index";
            }
        }

        public string FieldName
        {
            get
            {
                return _fieldName;
            }
        }      
    }  
}
