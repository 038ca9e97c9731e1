using System.Collections.Generic;
using Telranix.AddressBook.DataLayer.Helper;

namespace Telranix.AddressBook.DataLayer.TableSchema
{
    /// <summary>
    /// Column and index layout of the Contact table.
    /// </summary>
    class ContactTableSchema
    {
        public static string TableName { get { return "Contact"; } }

        public static FieldList FieldList
        {
            get
            {
                FieldList fieldList = new FieldList();
                fieldList.Add(ContactIDField);
                fieldList.Add(TitleField);
                fieldList.Add(FirstNameField);
                fieldList.Add(MiddleNameField);
                fieldList.Add(LastNameField);
                fieldList.Add(EmailAddressField);
                fieldList.Add(Address1Field);
                fieldList.Add(Address2Field);
                fieldList.Add(CityField);
                fieldList.Add(StateProvinceField);
                fieldList.Add(ZipPostalCodeField);
                fieldList.Add(CountryField);
                fieldList.Add(PhoneField);
                fieldList.Add(MobileField);
                fieldList.Add(FaxField);
                fieldList.Add(OfficeField);
                fieldList.Add(NotesField);
                fieldList.PrimaryKeyName = "PKContactID";
                fieldList.PrimaryKeyFieldName = ContactIDField.Name;
                return fieldList;
            }
        }

        public static List<DbIndex> IndexList
        {
            get
            {
                List<DbIndex> indexList = new List<DbIndex>();
                indexList.Add(new DbIndex("idxLastName", LastNameField.Name));
                return indexList;
            }
        }

        public static DbField ContactIDField { get { return new DbField("ContactID", DbDataType.IntNotNull); } }
        public static DbField TitleField { get { return new DbField("Title", DbDataType.Nvarchar + "(50)"); } }
        public static DbField FirstNameField { get { return new DbField("FirstName", DbDataType.Nvarchar + "(100)"); } }
        public static DbField MiddleNameField { get { return new DbField("MiddleName", DbDataType.Nvarchar + "(100)"); } }
        public static DbField LastNameField { get { return new DbField("LastName", DbDataType.Nvarchar + "(100)"); } }
        public static DbField EmailAddressField { get { return new DbField("EmailAddress", DbDataType.Nvarchar + "(255)"); } }
        public static DbField Address1Field { get { return new DbField("Address1", DbDataType.Nvarchar + "(255)"); } }
        public static DbField Address2Field { get { return new DbField("Address2", DbDataType.Nvarchar + "(255)"); } }
        public static DbField CityField { get { return new DbField("City", DbDataType.Nvarchar + "(100)"); } }
        public static DbField StateProvinceField { get { return new DbField("StateProvince", DbDataType.Nvarchar + "(100)"); } }
        public static DbField ZipPostalCodeField { get { return new DbField("ZipPostalCode", DbDataType.Nvarchar + "(50)"); } }
        public static DbField CountryField { get { return new DbField("Country", DbDataType.Nvarchar + "(100)"); } }
        public static DbField PhoneField { get { return new DbField("Phone", DbDataType.Nvarchar + "(50)"); } }
        public static DbField MobileField { get { return new DbField("Mobile", DbDataType.Nvarchar + "(50)"); } }
        public static DbField FaxField { get { return new DbField("Fax", DbDataType.Nvarchar + "(50)"); } }
        public static DbField OfficeField { get { return new DbField("Office", DbDataType.Nvarchar + "(50)"); } }
        public static DbField NotesField { get { return new DbField("Notes", DbDataType.Ntext); } }
    }
}
