using System;
using System.Runtime.InteropServices;

namespace Telranix.WABContact
{
	/// <summary>A loaded module.</summary>
	public struct HINSTANCE__ { public int unused; }

	/// <summary>The COM objects of the WAB: each begins with its table of methods.</summary>
	public unsafe struct IAddrBook { public void** lpVtbl; }
	public unsafe struct IWABObject { public void** lpVtbl; }
	public unsafe struct IUnknown { public void** lpVtbl; }

	public struct _FILETIME { public uint dwLowDateTime; public uint dwHighDateTime; }

	public unsafe struct _SBinary { public uint cb; public byte* lpb; }

	/// <summary>The value of a MAPI property; the member read is the one the tag's type names.</summary>
	[StructLayout(LayoutKind.Explicit)]
	public unsafe struct __UPV
	{
		[FieldOffset(0)] public int l;
		[FieldOffset(0)] public sbyte* lpszValue;
		[FieldOffset(0)] public _FILETIME ft;
		[FieldOffset(0)] public _SBinary bin;
	}

	public struct _SPropValue
	{
		public uint ulPropTag;
		public uint dwAlignPad;
		public __UPV value;
	}

	public unsafe struct _SRow { public uint ulAdrEntryPad; public uint cValues; public _SPropValue* lpProps; }

	public unsafe struct _SRowSet { public uint cRows; public _SRow aRow; }

	/// <summary>The MAPI property tags the reader matches: id in the high word, type in the low.</summary>
	public enum HexdecimalConstants : uint
	{
		PR_OBJECT_TYPE = 0x0FFE0003,
		PR_ENTRYID = 0x0FFF0102,
		PR_DISPLAY_NAME = 0x3001001E,
		PR_EMAIL_ADDRESS = 0x3003001E,
		PR_GIVEN_NAME = 0x3A06001E,
		PR_OFFICE_TELEPHONE_NUMBER = 0x3A08001E,
		PR_HOME_TELEPHONE_NUMBER = 0x3A09001E,
		PR_SURNAME = 0x3A11001E,
		PR_MOBILE_TELEPHONE_NUMBER = 0x3A1C001E,
		PR_HOME_FAX_NUMBER = 0x3A25001E,
		PR_COUNTRY = 0x3A26001E,
		PR_LOCALITY = 0x3A27001E,
		PR_STATE_OR_PROVINCE = 0x3A28001E,
		PR_POSTAL_CODE = 0x3A2A001E,
		PR_BIRTHDAY = 0x3A420040,
		PR_MIDDLE_NAME = 0x3A44001E,
		PR_HOME_ADDRESS_CITY = 0x3A59001E,
		PR_HOME_ADDRESS_COUNTRY = 0x3A5A001E,
		PR_HOME_ADDRESS_POSTAL_CODE = 0x3A5B001E,
		PR_HOME_ADDRESS_STATE_OR_PROVINCE = 0x3A5C001E,
		PR_HOME_ADDRESS_STREET = 0x3A5D001E,
		MAPI_MAILUSER = 6
	}

	/// <summary>
	/// Where the WAB's DLL stands, from the registry; null where there is no WAB.
	/// </summary>
	public static unsafe class Helper
	{
		static sbyte* s_location;

		public static sbyte* WABDllLocation
		{
			get
			{
				if (s_location == null)
				{
					string path = null;
					try
					{
						using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\WAB\DLLPath"))
							path = key == null ? null : key.GetValue("") as string;
					}
					catch (Exception) { }
					if (path != null)
						s_location = (sbyte*)Marshal.StringToHGlobalAnsi(path);
				}
				return s_location;
			}
		}
	}
}
