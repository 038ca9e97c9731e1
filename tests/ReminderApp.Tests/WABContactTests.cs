/*
 * Tests WABContactReader: where no Windows Address Book exists, it reports none and returns no
 * contacts. Its private ContactFromProp turns an array of property values into an address-book
 * contact, which can also be cast to the reader's own Contact with a Birthday. Text builds string
 * properties from unmanaged ANSI copies, and Read binds the private method to a delegate by
 * reflection and passes it the pinned array.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Telranix.WABContact;
using Xunit;

namespace ReminderApp.Tests
{
    public unsafe class WABContactTests
    {
        static _SPropValue Text(HexdecimalConstants tag, string text)
        {
            _SPropValue prop = new _SPropValue { ulPropTag = (uint)tag };
            prop.value.lpszValue = (sbyte*)Marshal.StringToHGlobalAnsi(text);
            return prop;
        }

        delegate Contact PropReader(uint count, _SPropValue* props);

        static Contact Read(params _SPropValue[] props)
        {
            PropReader read = (PropReader)Delegate.CreateDelegate(typeof(PropReader), WABContactReader.Instance,
                typeof(WABContactReader).GetMethod("ContactFromProp", BindingFlags.NonPublic | BindingFlags.Instance));
            // Pinning keeps the pointer valid while the reader walks the property array.
            fixed (_SPropValue* p = props)
                return read((uint)props.Length, p);
        }

        [Fact]
        public void NoWabHereAndPropertiesBecomeAddressBookContact()
        {
            Assert.False(WABContactReader.WABExists);
            Assert.Empty(WABContactReader.Instance.GetContacts());

            long birthday = new DateTime(1980, 5, 17).ToFileTime();
            _SPropValue born = new _SPropValue { ulPropTag = (uint)HexdecimalConstants.PR_BIRTHDAY };
            // The file time is split into high and low 32-bit halves, as FILETIME holds it.
            born.value.ft = new _FILETIME { dwHighDateTime = (uint)(birthday >> 32), dwLowDateTime = (uint)birthday };
            // Given name and surname win over the display name, which is ignored when they are
            // present.
            Telranix.AddressBook.DataLayer.BusinessObject.Contact contact = Read(
                Text(HexdecimalConstants.PR_GIVEN_NAME, "Ann"), Text(HexdecimalConstants.PR_SURNAME, "Lee"),
                Text(HexdecimalConstants.PR_HOME_ADDRESS_CITY, "Leeds"), Text(HexdecimalConstants.PR_MOBILE_TELEPHONE_NUMBER, "0700"),
                Text(HexdecimalConstants.PR_DISPLAY_NAME, "Someone Else"), born);
            Assert.Equal(new[] { "Ann", "Lee", "Leeds", "0700" }, new[] { contact.FirstName, contact.LastName, contact.City, contact.Mobile });
            Assert.Equal(new DateTime(1980, 5, 17), ((Contact)contact).Birthday);

            // without given and family names the display name is split at its last separator
            contact = Read(Text(HexdecimalConstants.PR_DISPLAY_NAME, "Mary Ann Lee"));
            Assert.Equal(new[] { "Mary Ann", "Lee" }, new[] { contact.FirstName, contact.LastName });
            // A display name with no separator becomes the first name, with an empty last name.
            contact = Read(Text(HexdecimalConstants.PR_DISPLAY_NAME, "Cher"));
            Assert.Equal(new[] { "Cher", "" }, new[] { contact.FirstName, contact.LastName });
        }
    }
}
