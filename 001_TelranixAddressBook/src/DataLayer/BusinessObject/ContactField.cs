/*
 * Defines three attributes for marking business-object members. ContactFieldAttribute carries two
 * flags, while NameFieldAttribute and AddressFieldAttribute carry no data and act only as markers.
 */
using System;
using System.Data.Common;
using Telranix.AddressBook.DataLayer.TableSchema;
using Telranix.AddressBook.DataLayer.Helper;

namespace Telranix.AddressBook.DataLayer.BusinessObject
{
    /// <summary>
    /// Both flags default to false. The two-argument constructor sets them by position, and because
    /// both properties have public setters they can also be set by name where the attribute is
    /// applied.
    /// </summary>
    public class ContactFieldAttribute : Attribute
    {
        private bool _bAddressBookSearch;
        private bool _bMailMerge;

        // Use this with your custom objects
        public ContactFieldAttribute() : base()
        {
            _bAddressBookSearch = false;
            _bMailMerge = false;
        }

        public ContactFieldAttribute(bool bAddressBookSearch,bool bMailMerge) : base()
        {
            _bAddressBookSearch = bAddressBookSearch;
            _bMailMerge = bMailMerge;
        }

        /// <summary>
        /// Reads and writes the flag that the constructor receives as bAddressBookSearch.
        /// </summary>
        public bool VisibleInSearchMenu
        {
            set
            {
                _bAddressBookSearch = value;
            }
            get
            {
                return _bAddressBookSearch;
            }
        }

        public bool MailMerge
        {
            get
            {
                return _bMailMerge;
            }
            set
            {
                _bMailMerge = value;
            }
        }
    }

    public class NameFieldAttribute : Attribute
    {
        public NameFieldAttribute() : base()
        {
        }
    }

    public class AddressFieldAttribute : Attribute
    {
        public AddressFieldAttribute() : base()
        {
        }
    }
}
