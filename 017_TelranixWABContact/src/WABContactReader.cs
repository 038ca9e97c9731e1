/**
 * @class	WABContactReader
 * @attr		_instance<WABContactReader>: Singleton instance of this class.
 * @attr		_bWABLoaded<int>: Flag determining whether or not the WAB DLL has been loaded...held sepratetly from the handle so that we can hold onto the handle when we disconnect.
 * @attr		_hWAB<HINSTANCE__>: Handle to the loaded WAB DLL instance.
 * @attr		_pAddrBook<IAddrBook>: Pointer to our connection to the wins address book.
 * @attr		_pWABObj<IWABObject>: Pointer to our WAB object.  This is really only used to get the WAB to unload so that we can reload it.
 * @desc		This object retrieves information about the current user's Outlook Address Book
 *			contacts.  Okay it is actullay stored in the WAB.  This is what Outlook Contacts
 *			are saved into...anyway.  This is implemented as a singleton.  Although there should
 *			never be an instance where calls to the WAB need to be made from more than one entity
 *			at once, they are super easy to deadlock so this class simplifies things by implementing
 *			a singleton pattern.  
 */

using System;
using System.Runtime.InteropServices;

namespace Telranix.WABContact
{
	public partial class WABContactReader : IDisposable
	{
		/**
		 * The Static instance
		 */
		private static WABContactReader _instance;
		/**
		 * The WAB load flag
		 */
		private static int _bWABLoaded;
		/**
		 * The WAB DLL Handle
		 */
		unsafe private static HINSTANCE__ *_hWAB;
		/**
		 * Pointer to our address book
		 */
		unsafe private IAddrBook *_pAddrBook;
		/**
		 * Pointer to our WAB object
		 */
		unsafe private IWABObject *_pWABObj;
		
		/**
		 *This property determines the existence of the WAB...
		 *@returns TRUE|bool - WAB Exists
		 *@returns FALSE|bool - WAB does not exist
		 */ 
		public unsafe static bool WABExists { [return: MarshalAs(UnmanagedType.U1)] get{
			// The location must be non-null and its first character non-zero; an empty path counts
			// as no address book.
			return (null != Helper.WABDllLocation && 0 != *Helper.WABDllLocation);}}
		
		/**
		 * Static initialisation of the singleton state.
		 */
		static WABContactReader()
		{
			unsafe
			{
				_instance = null;
				_bWABLoaded = 0;
				_hWAB = null;
			}
		}
		
		/**
		 * Private constructor in order to get our singleton implementaiton.
		 */
		private WABContactReader()
		{
			unsafe
			{
				_pAddrBook = null;
				_pWABObj = null;
			}
		}
		
		/**
		 * This method takes a SPropValue (mapi property value) and converts it into
		 * a Contact object.  This object constolidates all of the 
		 * information about a user's contact.
		 * @param nPropCount<uint32>: Number of SPropValue objects in the array.
		 * @param: pProps<LPSPropValue>: Array of SPropValue objects.
		 * @return: Contact|Contact: The contact object...
		 */
		unsafe protected Contact ContactFromProp(uint nPropCount, _SPropValue *pProps)
		{
			Contact retval = null;
			long birthdayFileTime, anniversaryFileTime;
			uint i;
			string displayName = null, givenName = null, familyName = null;

			retval = new Contact();
		
			// Each entry is matched on its full tag, so a property whose type bits differ from the
			// listed ones is skipped rather than read with the wrong union member; unknown tags
			// are ignored.
			for(i = 0; i < nPropCount; i++, pProps++)
			{
				switch(pProps->ulPropTag)
				{
					case (UInt32)HexdecimalConstants.PR_GIVEN_NAME:
						retval.GivenName = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_SURNAME:
						retval.FamilyName = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_DISPLAY_NAME:
					// The display name is used only when neither given nor family name has been
					// set by an earlier entry, so its effect depends on property order: if it
					// precedes PR_GIVEN_NAME or PR_SURNAME, those later cases overwrite the split
					// values.
					if(null == retval.GivenName && null == retval.FamilyName)
					{
						displayName =  new string(pProps->value.lpszValue);
						givenName = "";
						familyName = "";
						if(0 != ExtractGivenNameAndFamilyName(displayName, ref givenName, ref familyName))
						{
							retval.GivenName = givenName;
							retval.FamilyName = familyName;
						}
						// else the name could not be split into given name and
						// family name, so the whole display name is kept in the
						// GivenName property and the FamilyName is left blank.
						else
						{
							retval.GivenName = displayName;
							retval.FamilyName = "";
						}
					}
					break;
						case 0x3A45001E :
						retval.Title = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_MIDDLE_NAME :								
						retval.MiddleName = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_EMAIL_ADDRESS :						
						retval.EmailAddress = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_ADDRESS_CITY :
						retval.HomeAddressCity = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_ADDRESS_STATE_OR_PROVINCE :								
						retval.HomeAddressState= new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_ADDRESS_POSTAL_CODE :
						retval.HomeAddressPostalCode = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_ADDRESS_STREET :														
						retval.HomeAddressStreet= new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_ADDRESS_COUNTRY :								
						retval.HomeAddressCountry= new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_TELEPHONE_NUMBER	:						
						retval.HomePhone = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_OFFICE_TELEPHONE_NUMBER :
						retval.OfficePhone = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_MOBILE_TELEPHONE_NUMBER :
						retval.MobilePhone = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_HOME_FAX_NUMBER :
						retval.HomeFax = new string(pProps->value.lpszValue);
					break;
						case 0x3A24001E :
						retval.OfficeFax = new string(pProps->value.lpszValue);
					break;
						case (UInt32)HexdecimalConstants.PR_BIRTHDAY :
						// FILETIME is two 32-bit halves; the casts to uint keep the low half from
						// sign-extending before it is added to the shifted high half. For example,
						// high 1 and low 2 give 4294967298 ticks of 100 ns since 1601.
						birthdayFileTime = (uint)pProps->value.ft.dwHighDateTime;
						birthdayFileTime  = birthdayFileTime << 32;
						birthdayFileTime += (uint)pProps->value.ft.dwLowDateTime;
						// FromFileTime returns local time, so the stored date can move across
						// midnight relative to the UTC value held in the property.
						retval.Birthday = DateTime.FromFileTime(birthdayFileTime);
					break;
					case 0x3A410040 :
						// Same 64-bit assembly as the birthday case, kept in its own variable.
						anniversaryFileTime = (uint)pProps->value.ft.dwHighDateTime;
						anniversaryFileTime  = anniversaryFileTime << 32;
						anniversaryFileTime += (uint)pProps->value.ft.dwLowDateTime;
						retval.WeddingAnniversary = DateTime.FromFileTime(anniversaryFileTime);
						break;
					case 0x3A29001E :
						retval.StreetAddress = new string(pProps->value.lpszValue);
						break;
					case (UInt32)HexdecimalConstants.PR_LOCALITY :
						retval.Locality = new string(pProps->value.lpszValue);
						break;
					case (UInt32)HexdecimalConstants.PR_STATE_OR_PROVINCE :
						retval.State = new string(pProps->value.lpszValue);
						break;
					case (UInt32)HexdecimalConstants.PR_POSTAL_CODE :
						retval.PostalCode = new string(pProps->value.lpszValue);
						break;
					case (UInt32)HexdecimalConstants.PR_COUNTRY :
						retval.Country = new string(pProps->value.lpszValue);
						break;
				}
			}
			return retval;
		}
		
		/**
		 * This method determines whether a string can be broken up into a given name (the
		 * string up to the last comma or space) and a family name (the string after it).
		 * @param sFormattedName<string>: The whole name string.
		 * @param sGivenName<&string>: Return parameter for the given name.
		 * @param sFamilyName<&string>: Return paramater for the family name.
		 * @Return TRUE|int: Successfully split the names.
		 * @Return FALSE|int: The sFormattedName is in an unrecognizable format.
		 */
		protected int ExtractGivenNameAndFamilyName(string sFormattedName, ref string sGivenName, ref string sFamilyName)
		{
			string[] resultStringArray = null;
			
			char[] cSepChars = new char[2] {	',',	  
											   ' '};				      
										
			// Split cuts at every comma and every space, so "Smith, John" gives three pieces with
			// an empty middle one, and a trailing space leaves an empty last piece.
			resultStringArray = sFormattedName.Split(cSepChars);
			// One piece means no separator was found; 0 is returned and the caller keeps the whole
			// display name as the given name.
			if(null != resultStringArray && resultStringArray.Length > 1)
			{
				// The family name is the text after the last separator, which may be empty when
				// the name ends in a comma or space.
				sFamilyName = resultStringArray[resultStringArray.Length-1];
				// Taking the prefix rather than joining the pieces keeps the given name's original
				// separators; for "Mary Ann Lee" the prefix is "Mary Ann " and the family name is
				// "Lee".
				sGivenName = sFormattedName.Substring(0, sFormattedName.Length - (sFamilyName.Length));
				// Trimming both separator kinds drops the comma or space left before the family
				// name, so "Mary Ann " becomes "Mary Ann".
				sGivenName = sGivenName.Trim(cSepChars);
				return 1;
			}
			return 0;
		}

		/**
		 * Dispose pattern implementation....
		 */
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
			if(bDisposing)
				DisposeNoFinalize();
		}
			
		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed here because the disposing path has already released the
			// state that a finalizer would otherwise handle.
			GC.SuppressFinalize(this);
		}

	}
}
