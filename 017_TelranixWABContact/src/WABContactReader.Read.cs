using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Telranix.WABContact
{
	/// <summary>
	/// Opens the WAB and reads the contacts of its personal address book.
	/// </summary>
	public partial class WABContactReader
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		unsafe static extern HINSTANCE__* LoadLibraryA(sbyte* lpFileName);
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		unsafe static extern IntPtr GetProcAddress(HINSTANCE__* hModule, string lpProcName);

		public static WABContactReader Instance
		{
			get
			{
				if (_instance == null)
					_instance = new WABContactReader();
				return _instance;
			}
		}

		/// <summary>
		/// Loads the WAB once and opens the address book; false where there is no WAB.
		/// </summary>
		unsafe bool Connect()
		{
			if (_pAddrBook != null)
				return true;
			if (!WABExists)
				return false;
			if (_bWABLoaded == 0)
			{
				_hWAB = LoadLibraryA(Helper.WABDllLocation);
				if (_hWAB == null)
					return false;
				_bWABLoaded = 1;
			}
			var wabOpen = (delegate* unmanaged[Stdcall]<IAddrBook**, IWABObject**, void*, uint, int>)GetProcAddress(_hWAB, "WABOpen");
			IAddrBook* pAddrBook;
			IWABObject* pWABObj;
			if (wabOpen == null || wabOpen(&pAddrBook, &pWABObj, null, 0) < 0)
				return false;
			_pAddrBook = pAddrBook;
			_pWABObj = pWABObj;
			return true;
		}

		/// <summary>
		/// The contacts of the personal address book; empty where there is no WAB.
		/// </summary>
		public unsafe List<Contact> GetContacts()
		{
			List<Contact> contacts = new List<Contact>();
			if (!Connect())
				return contacts;
			uint cbEID;
			byte* lpEID;
			IUnknown* container = null;
			IUnknown* table = null;
			// IAddrBook::GetPAB, then OpenEntry on its entry id
			if (((delegate* unmanaged[Stdcall]<IAddrBook*, uint*, byte**, int>)_pAddrBook->lpVtbl[25])(_pAddrBook, &cbEID, &lpEID) < 0
				|| !OpenEntry(cbEID, lpEID, &container))
				return contacts;
			// IMAPIContainer::GetContentsTable
			if (((delegate* unmanaged[Stdcall]<IUnknown*, uint, IUnknown**, int>)container->lpVtbl[14])(container, 0, &table) >= 0)
			{
				_SRowSet* rows;
				// IMAPITable::QueryRows, one row at a time
				while (((delegate* unmanaged[Stdcall]<IUnknown*, int, uint, _SRowSet**, int>)table->lpVtbl[19])(table, 1, 0, &rows) >= 0 && rows->cRows > 0)
				{
					Contact contact = ContactFromRow(rows->aRow);
					if (contact != null)
						contacts.Add(contact);
				}
				Release(table);
			}
			Release(container);
			return contacts;
		}

		/// <summary>
		/// Opens the mail user a row names and converts all its properties.
		/// </summary>
		unsafe Contact ContactFromRow(_SRow row)
		{
			_SBinary entryID = new _SBinary();
			int objectType = 0;
			for (uint i = 0; i < row.cValues; i++)
			{
				if (row.lpProps[i].ulPropTag == (uint)HexdecimalConstants.PR_ENTRYID)
					entryID = row.lpProps[i].value.bin;
				else if (row.lpProps[i].ulPropTag == (uint)HexdecimalConstants.PR_OBJECT_TYPE)
					objectType = row.lpProps[i].value.l;
			}
			if (objectType != (int)HexdecimalConstants.MAPI_MAILUSER || entryID.lpb == null)
				return null;
			uint count;
			IUnknown* user;
			_SPropValue* props;
			if (!OpenEntry(entryID.cb, entryID.lpb, &user))
				return null;
			Contact contact = null;
			// IMAPIProp::GetProps with no tag list returns every property
			if (((delegate* unmanaged[Stdcall]<IUnknown*, void*, uint, uint*, _SPropValue**, int>)user->lpVtbl[5])(user, null, 0, &count, &props) >= 0)
				contact = ContactFromProp(count, props);
			Release(user);
			return contact;
		}

		/// <summary>
		/// IAddrBook::OpenEntry: opens the object an entry id names.
		/// </summary>
		unsafe bool OpenEntry(uint cbEntryID, byte* lpEntryID, IUnknown** opened)
		{
			uint objType;
			return ((delegate* unmanaged[Stdcall]<IAddrBook*, uint, byte*, Guid*, uint, uint*, IUnknown**, int>)_pAddrBook->lpVtbl[14])(
				_pAddrBook, cbEntryID, lpEntryID, null, 0, &objType, opened) >= 0;
		}

		unsafe static void Release(IUnknown* unknown)
		{
			((delegate* unmanaged[Stdcall]<IUnknown*, uint>)unknown->lpVtbl[2])(unknown);
		}

		/// <summary>
		/// Lets go of the address book and the WAB object; the DLL stays loaded.
		/// </summary>
		unsafe void DisposeNoFinalize()
		{
			if (_pAddrBook != null)
				Release((IUnknown*)_pAddrBook);
			if (_pWABObj != null)
				Release((IUnknown*)_pWABObj);
			_pAddrBook = null;
			_pWABObj = null;
		}
	}
}
