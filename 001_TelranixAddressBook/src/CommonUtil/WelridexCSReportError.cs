using System;
using System.Threading;

namespace Welridex
{
	/// <summary>
	/// The error logger under the name the updater and the image library code use; it reports
	/// through the address book's CSReportError.
	/// </summary>
	internal class CSReportError : Telranix.AddressBook.CommonUtil.CSReportError
	{
		static EventWaitHandle s_reportingEnabled;

		/// <summary>
		/// Reporting to the file is on while bEnable is true; the event stays signaled for it.
		/// </summary>
		public static void InitializeCSReportError(String strErrorFilePath, bool bEnable)
		{
			s_reportingEnabled = bEnable ? new EventWaitHandle(true, EventResetMode.ManualReset) : null;
			InitializeCSReportError(strErrorFilePath,
				bEnable ? s_reportingEnabled.SafeWaitHandle.DangerousGetHandle() : IntPtr.Zero);
		}
	}
}
