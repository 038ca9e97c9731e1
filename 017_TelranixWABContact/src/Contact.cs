using System;

namespace Telranix.WABContact
{
	/// <summary>
	/// An address book contact read from the WAB, under the names of the WAB's properties; the
	/// home address, phones and names are the address book's own fields.
	/// </summary>
	public class Contact : Telranix.AddressBook.DataLayer.BusinessObject.Contact
	{
		public string GivenName { get { return FirstName; } set { FirstName = value; } }
		public string FamilyName { get { return LastName; } set { LastName = value; } }
		public string HomeAddressStreet { get { return Address1; } set { Address1 = value; } }
		public string HomeAddressCity { get { return City; } set { City = value; } }
		public string HomeAddressState { get { return StateProvince; } set { StateProvince = value; } }
		public string HomeAddressPostalCode { get { return ZipPostalCode; } set { ZipPostalCode = value; } }
		public string HomeAddressCountry { get { return Country; } set { Country = value; } }
		public string HomePhone { get { return Phone; } set { Phone = value; } }
		public string MobilePhone { get { return Mobile; } set { Mobile = value; } }
		public string HomeFax { get { return Fax; } set { Fax = value; } }
		public string OfficeFax { get; set; }
		public DateTime Birthday { get; set; }
		public DateTime WeddingAnniversary { get; set; }
		/// <summary>The business address.</summary>
		public string StreetAddress { get; set; }
		public string Locality { get; set; }
		public string State { get; set; }
		public string PostalCode { get; set; }
	}
}
