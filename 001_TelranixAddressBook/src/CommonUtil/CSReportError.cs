/*
 * Writes diagnostic text for the application. ReportError stamps a message with the local time and
 * the caller's file, line, column and method, and ReportSystemInfo rewrites the log with a block
 * of machine and installed-software details. InitializeCSReportError stores the log path and a
 * Win32 handle in static fields that the other methods read. Until it runs, the path is empty and
 * the handle zero, so ReportError sends text only to the debug output. When the handle is
 * signaled, each ReportError call appends one line to the file instead. ReportSystemInfo opens the
 * file with FileMode.Create, which empties it, so it belongs before any appended errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.Globalization;

namespace Telranix.AddressBook.CommonUtil
{
	internal class CSReportError
	{
		/// <summary>
		/// Mirrors the Win32 SYSTEM_INFO layout so GetSystemInfo can fill it by reference.
		/// LayoutKind.Sequential maps the fields by position, so their order and types must not
		/// change. Only dwProcessorLevel is read below.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct CPU_INFO
		{ 
			public uint dwOemId; 
			public uint dwPageSize;
			public IntPtr lpMinimumApplicationAddress;
			public IntPtr lpMaximumApplicationAddress;
			public UIntPtr dwActiveProcessorMask;
			public uint dwNumberOfProcessors;
			public uint dwProcessorType;
			public uint dwAllocationGranularity;
			public ushort dwProcessorLevel;
			public ushort dwProcessorRevision; 
		}
		/// <summary>
		/// Fills the CPU_INFO passed by reference. It is called only when WMI reports architecture
		/// 0.
		/// </summary>
		[DllImport("Kernel32.dll")]
		public static extern void GetSystemInfo(
			ref CPU_INFO cpuinfo
			);
		/// <summary>
		/// With a zero timeout this only polls the handle and never blocks. It returns
		/// WAIT_OBJECT_0 if the handle is signaled and another code otherwise.
		/// </summary>
		[DllImport( "kernel32.dll" )]
		private static extern uint  WaitForSingleObject( IntPtr m_hErrorReportingEnabled, uint nTimeOutInterval);
		const long WAIT_OBJECT_0 = (0x0);

		/// <summary>
		/// Formats one line and routes it by ErrorReportingIsOn: to Debug.Write when reporting is
		/// off, appended to the log file when it is on.
		/// </summary>
		public static void ReportError( String strErrorMessage  )
		{
            string strErrorMessageCall = "";
            // An empty message becomes "None". A null message is not equal to "", so it passes
            // through and concatenates as nothing.
            if (strErrorMessage == "")
                strErrorMessageCall = "None";
            else
                strErrorMessageCall = strErrorMessage;

			// Frame 1 is the method that called ReportError, and true asks for file data. Without
			// debug symbols, GetFileName returns null and the line and column read 0.
			StackFrame stackframe = new StackFrame(1, true);
			string strCallerInfo = " " + "\"" + stackframe.GetFileName() + "\"" + " Line:" + stackframe.GetFileLineNumber() 
				+ " Column:" + stackframe.GetFileColumnNumber() + " Method:" + stackframe.GetMethod().ToString();
            DateTime DateAndTime = DateTime.UtcNow.ToLocalTime();
            // The numbers are not zero-padded, so 09:05:03 prints as 9:5:3. The order is
            // month/day/year whatever the culture.
            string strMessage = DateAndTime.Date.Month + "/" + DateAndTime.Date.Day + "/" + DateAndTime.Date.Year + " "
                + DateAndTime.TimeOfDay.Hours + ":" + DateAndTime.TimeOfDay.Minutes + ":" + DateAndTime.TimeOfDay.Seconds
                + strCallerInfo + ": Error Message: " + strErrorMessageCall;
			// Send a message to output window.
			if (!ErrorReportingIsOn())
				Debug.Write(strMessage);
			else
				WriteStringToErrorFile(strMessage);

		}

		/// <summary>
		/// Reporting counts as on only when a handle was supplied and it is signaled at the moment
		/// of the call. The state is checked again on every ReportError, so signaling or resetting
		/// the handle elsewhere switches file logging without calling InitializeCSReportError
		/// again.
		/// </summary>
		static bool ErrorReportingIsOn()
		{
			// Fro now, reporting is not on unless there is an event handle
			if (IntPtr.Zero == m_hErrorReportingEnabled)
			{
				return false;
			}
			uint result = WaitForSingleObject(m_hErrorReportingEnabled, 0);
			// A timeout and WAIT_FAILED both give false here.
			if (WAIT_OBJECT_0 == result)
				return true;
			return false;
		}


		/// <summary>
		/// Appends one line to the stored log path. Empty text, an empty path or any I/O exception
		/// ends with a console message instead.
		/// </summary>
		static void WriteStringToErrorFile( string strErrorMessage )
		{
			FileStream fsOut = null;
			StreamWriter wrt = null;
			if ( strErrorMessage == "" )
			{
				Console.WriteLine( "No error message given.");
				return;
			}
			
			try
			{
				String strFilePath = GetErrorFilePath();
				if (strFilePath == "")
				{
					Console.WriteLine("Missing error file path");
					return;
				}

				// Create a file stream for output. This class wraps a file stream around the incoming byte
				// array. Set the file pointer to the end to append. If it does not exist, a new one is
				// created.
				//
				fsOut = new FileStream(strFilePath, FileMode.Append, FileAccess.Write);
				if ( null == fsOut )
				{
					Console.WriteLine("Error: Unable to create stream.");
					return;
				}

				// Create a stream writer/reader. This class can write/read to/from a byte array.
				//
				wrt = new StreamWriter(fsOut, Encoding.Unicode);
				if ( null == wrt )
				{
					Console.WriteLine("Error: Unable to create writer.");
					return;
				}

				// Append the stuff.
				//
				wrt.BaseStream.Seek(0,System.IO.SeekOrigin.End);

				wrt.WriteLine(strErrorMessage);
			}
			catch (System.Exception e)
			{
				Console.WriteLine("Error writing to error log" + e.Message);

			}
			// Closing runs after the catch, so the file is released on both the success and
			// failure paths. Closing the writer also closes fsOut.
			if (null != wrt )
				wrt.Close() ;
			if (null != fsOut)
				fsOut.Close();
		}

		/// <summary>
		/// Log path read by both file writers. It stays empty until InitializeCSReportError runs.
		/// </summary>
		static string m_strErrorFilePath ="";
		/// <summary>
		/// Handle polled by ErrorReportingIsOn. IntPtr.Zero keeps file reporting off.
		/// </summary>
		static IntPtr m_hErrorReportingEnabled = IntPtr.Zero;

		/// <summary>
		/// Replaces both stored values on every call. The caller keeps ownership of the handle,
		/// because this class only waits on it.
		/// </summary>
		public static void InitializeCSReportError( String strErrorFilePath, IntPtr hErrorReportingEnabled )
		{
			m_strErrorFilePath = strErrorFilePath;
			m_hErrorReportingEnabled = hErrorReportingEnabled;
		}

		public static string GetErrorFilePath()
		{
			return m_strErrorFilePath;
		}

		// This function writes to the top of error log file.
		public static void ReportSystemInfo()
		{
			FileStream fsOut = null;
			StreamWriter wrt = null;
			String strFilePath = GetErrorFilePath();
			// Only null is tested here, and execution continues anyway. An empty path reaches the
			// FileStream constructor, which throws, and the catch below reports it.
			if (strFilePath == null)
			{
				Console.WriteLine("Missing error file path");
			}
			try
			{
				// Create a file stream for output. This class wraps a file stream around the incoming byte
				// array.
				//
				fsOut = new FileStream(strFilePath, FileMode.Create, FileAccess.Write);

				// Create a stream writer/reader. This class can write/read to/from a byte array.
				//
				wrt = new StreamWriter(fsOut, Encoding.Unicode);

				// FileMode.Create above empties any existing log, so this header starts a fresh
				// file. The same line closes the block at the end.
				wrt.WriteLine("System Information\r\n---------------------\r\n");

				// current time
				//
                DateTime DateAndTime = DateTime.UtcNow.ToLocalTime();
                // Uses local time, unpadded, in month/day/year and hour:minute:second order, the
                // same as ReportError.
                wrt.WriteLine("Date: {0}/{1}/{2}", DateAndTime.Month, DateAndTime.Day, DateAndTime.Year);
                wrt.WriteLine("Time: {0}:{1}:{2}", DateAndTime.Hour, DateAndTime.Minute, DateAndTime.Second);

                // application path
                string strApplicationPath = Assembly.GetExecutingAssembly().GetName().Name;
				// This is the simple name of the assembly holding this class, not a file path.
				wrt.WriteLine("Application Path: {0}", strApplicationPath);

				// Company, product name and version come from the version resource of the
				// process's main executable, not from this assembly.
				Process proc = Process.GetCurrentProcess();
				string strMainModulePath = proc.MainModule.FileName;		
				FileVersionInfo fileVersionInfo  = FileVersionInfo.GetVersionInfo(strMainModulePath);

				// company
				//
				string strCompany = fileVersionInfo.CompanyName;
				wrt.WriteLine("Company: {0}", strCompany);

				// product name
				//
				string strProductName = fileVersionInfo.ProductName;
				wrt.WriteLine("Product Name: {0}", strProductName);

				// product version - file version/minor/major
				//
				string strProductVersion = 
					fileVersionInfo.FileMajorPart + "." + fileVersionInfo.FileMinorPart + "." + fileVersionInfo.FileBuildPart + "." + fileVersionInfo.FilePrivatePart;
				// Built from the four numeric file-version parts, for example 2.1.0.15.
				wrt.WriteLine("File Version: {0}", strProductVersion);

				// OS
				//
				String strSystemVersion = System.Environment.OSVersion.ToString();
				wrt.WriteLine("System Version: {0}", strSystemVersion);

				// default user language 
				//
				String strDefaultUserLanguageCountry = System.Globalization.CultureInfo.CurrentCulture.EnglishName ;
				wrt.WriteLine("User Default Language/Country: {0}", strDefaultUserLanguageCountry);

				// default system language 				
				// 
				String strDefaultSystemLanguageCountry =System.Globalization.RegionInfo.CurrentRegion.EnglishName;
				wrt.WriteLine("System Default Language/Country: {0}", strDefaultSystemLanguageCountry);

				// processor count
				String strProcessorCount = System.Environment.ProcessorCount.ToString();
				wrt.WriteLine("Number Of Processors: {0}", strProcessorCount);

				// Each Win32_Processor instance that WMI returns gets one numbered entry, starting
				// at 0.
				WqlObjectQuery WMIQuery = new WqlObjectQuery(
					"Select * from Win32_Processor"
					);
				if (WMIQuery == null) 
					wrt.WriteLine("Processor Architecture: Can not be determined");
				else
				{

					ManagementObjectSearcher WMISearcher = new ManagementObjectSearcher(WMIQuery);
					if (WMISearcher == null)
						wrt.WriteLine("Processor Architecture: Can not be determined");
					else
					{
						int nProcessorNumber = 0;
						foreach (ManagementObject WMIObject in WMISearcher.Get()) 
						{
							// Architecture is converted to int. Values not listed below fall to
							// the default line.
							int nProcessorArchitecture = Convert.ToInt32(WMIObject["Architecture"]);
							switch(nProcessorArchitecture)
							{
								case 0:
									wrt.WriteLine("Processor {0} Architecture: Intel x86", nProcessorNumber.ToString());
									break;
								case 1:
									wrt.WriteLine("Processor {0} Architecture: MIPS", nProcessorNumber.ToString());
									break;
								case 2:
									wrt.WriteLine("Processor {0} Architecture: Alpha", nProcessorNumber.ToString());
									break;           
								case 3:
									wrt.WriteLine("Processor {0} Architecture: PowerPC", nProcessorNumber.ToString());
									break;
								case 6:
									wrt.WriteLine("Processor {0} Architecture: Intel Itanium Processor Family (IPF)", nProcessorNumber.ToString());
									break;
								case 9:
									wrt.WriteLine("Processor {0} Architecture: x64 (AMD or Intel)", nProcessorNumber.ToString());
									break;
								default:
									wrt.WriteLine("Processor {0} Architecture: Non-Intel/Unknown", nProcessorNumber.ToString());
									break;
							}
							// Gather Architecture specific stuff....
							//
							// X86
							if (nProcessorArchitecture == 0)
							{
								// For architecture 0 the level comes from GetSystemInfo rather
								// than WMI and is matched as text, so level 6 becomes "6". The
								// line is written once for each such processor entry.
								CPU_INFO rSystemInfo = new CPU_INFO();
								GetSystemInfo(ref rSystemInfo);
								String strProcessorLevel = null;
								
								strProcessorLevel = rSystemInfo.dwProcessorLevel.ToString();
								if (strProcessorLevel != null)
									switch (strProcessorLevel)
									{
										case "3":
											wrt.WriteLine("Processor Level: Intel 386");
											break;
										case "4":
											wrt.WriteLine("Processor Level: Intel 486");
											break;
										case "5":
											wrt.WriteLine("Processor Level: Intel Pentium");
											break;
										case "6":
											wrt.WriteLine("Processor Level: Intel Pentium Pro/Pentium II/Pentium III");
											break;											
										case "7":
											wrt.WriteLine("Processor Level: Intel Intel Itanium");
											break;
										case "15":
											wrt.WriteLine("Processor Level: Pentium 4 or Itanium 2 (IA-64)");
											break;
										default:
											wrt.WriteLine("Processor Level: Intel - Unknown");
											break;
									}
							}
							nProcessorNumber++;
						}
					}
				}

				// percentage of memory use
				//
				String strMemInUse = System.Environment.WorkingSet.ToString();
				wrt.WriteLine("Percent of Memory in Use: {0}", strMemInUse);

				// Each WMI memory value is read as a UInt32 count of kilobytes. A value above
				// UInt32.MaxValue makes Convert.ToUInt32 throw, and the outer catch ends the
				// report at that point.
				UInt32 PhysicalTotal = 0;
				UInt32 PhysicalFree = 0;
				UInt32 PageTotal = 0;
				UInt32 PageFree = 0;
				UInt32 VirtualTotal = 0;
				UInt32 VirtualFree = 0;

				WqlObjectQuery WMIOSQuery = new WqlObjectQuery(
					"SELECT * FROM Win32_OperatingSystem"
					);
				ManagementObjectSearcher WMIOSSearcher = new ManagementObjectSearcher(WMIOSQuery);
				// If WMI returns several instances, the last one's values are kept. If it returns
				// none, all six stay 0.
				foreach (ManagementObject WMIObject in WMIOSSearcher.Get()) 
				{
					PhysicalTotal = Convert.ToUInt32(WMIObject["TotalVisibleMemorySize"]);
					PhysicalFree = Convert.ToUInt32(WMIObject["FreePhysicalMemory"]);
					PageTotal = Convert.ToUInt32(WMIObject["SizeStoredInPagingFiles"]);
					PageFree = Convert.ToUInt32(WMIObject["FreeSpaceInPagingFiles"]);
					VirtualTotal = Convert.ToUInt32(WMIObject["TotalVirtualMemorySize"]);
					VirtualFree = Convert.ToUInt32(WMIObject["FreeVirtualMemory"]);

				}
				
				uint nPhysicalTotalMB = 0;
				// Integer division turns kilobytes into megabytes: 8388608 kb gives 8192 mb and
				// 1500 kb gives 1 mb, and below 1024 kb the mb figure stays 0. The five blocks
				// below repeat this for the other values.
				if ( !(PhysicalTotal <1024))
				{
					nPhysicalTotalMB = PhysicalTotal / 1024;
				}
				wrt.WriteLine("Physical Memory - Total: {0} mb, {1} kb"
					, nPhysicalTotalMB.ToString(), PhysicalTotal.ToString());

	
				uint PhysicalFreeMB = 0;
				if ( !(PhysicalFree <1024))
				{
					PhysicalFreeMB = PhysicalFree / 1024;
				}
				wrt.WriteLine("Physical Memory - Free: {0} mb, {1} kb"
					, PhysicalFreeMB.ToString(), PhysicalFree.ToString());
	
				uint PageTotalMB = 0;
				if ( !(PageTotal <1024))
				{
					PageTotalMB = PageTotal / 1024;
				}
				wrt.WriteLine("Paging File - Total: {0} mb, {1} kb"
					, PageTotalMB.ToString(), PageTotal.ToString());

				uint PageFreeMB = 0;
				if ( !(PageFree <1024))
				{
					PageFreeMB = PageFree / 1024;
				}
				wrt.WriteLine("Paging File - Free: {0} mb, {1} kb"
					, PageFreeMB.ToString(), PageFree.ToString());

				uint VirtualTotalMB = 0;
				if ( !(VirtualTotal <1024))
				{
					VirtualTotalMB = VirtualTotal / 1024;
				}
				wrt.WriteLine("Virtual Memory - Total: {0} mb, {1} kb"
					, VirtualTotalMB.ToString(), VirtualTotal.ToString());

				uint VirtualFreeMB = 0;
				if ( !(VirtualFree <1024))
				{
					VirtualFreeMB = VirtualFree / 1024;
				}
				wrt.WriteLine("Virtual Memory - Free: {0} mb, {1} kb"
					, VirtualFreeMB.ToString(), VirtualFree.ToString());

				String strExcelVersion = null;
				// A non-zero return means a CurVer entry was found and parsed. A return of 0
				// prints Not Installed.
				int nOfficeVersionExcel = GetOfficeAppVersion("Excel.Application", ref strExcelVersion);
				if (nOfficeVersionExcel != 0)
					wrt.WriteLine("Excel Version: {0}", strExcelVersion);
				else
					wrt.WriteLine("Excel Version: Not Installed");

				String strOutlookVersion = null;
				int nOfficeVersionOutlook = GetOfficeAppVersion("Outlook.Application", ref strOutlookVersion);
				if (nOfficeVersionOutlook != 0)
					wrt.WriteLine("Outlook Version: {0}", strOutlookVersion);
				else
					wrt.WriteLine("Outlook Version: Not Installed");

				String strAolVersion = null;
				// Only the returned integer decides which line is written here. strAolVersion is
				// not tested.
				int nAolVersion = GetAolVersion(ref strAolVersion);
				if (nAolVersion != 0)
					wrt.WriteLine("Aol Version: {0}", strAolVersion);
				else
					wrt.WriteLine("Aol Version: Not Installed");
			
				String strDllVersion = null;
				// The module list of this process is searched first, then the file in the system
				// directory. A false result or a null string prints Unknown/Missing.
				if (GetDllVersion("comctl32.dll", ref strDllVersion) && (strDllVersion !=null))
					wrt.WriteLine("comctl32.dll Version: {0}", strDllVersion);
				else
					wrt.WriteLine("comctl32.dll Version: Unknown/Missing");

				String strMsxmlDllVersion = null;
				if (GetDllVersion("msxml4.dll", ref strMsxmlDllVersion)&& (strMsxmlDllVersion !=null))
					wrt.WriteLine("msxml4.dll Version: {0}", strMsxmlDllVersion);
				else
					wrt.WriteLine("msxml4.dll Version: Unknown/Missing");

				// Repeats the header as a closing divider for the block.
				wrt.WriteLine("System Information\r\n---------------------\r\n");

			}
			catch (System.Exception e)
			{
				Console.WriteLine("Error writing to error log" + e.Message);
			}
			// Close the writer and the underlying file stream.
			//
			if (null != wrt )
				wrt.Close() ;
			if (null != fsOut)
				fsOut.Close();
		}

		/// <summary>
		/// Reads the default value of HKEY_CLASSES_ROOT\&lt;ProgID&gt;\CurVer, for example
		/// "Name.Application.11". It returns the number after the last dot (11) and puts a label
		/// for it in strOfficeVersion. A missing key returns 0 with a null label.
		/// </summary>
		public static int GetOfficeAppVersion(string strOfficeApp, ref String strOfficeVersion)
		{
			//Excel.Application
			string strKeyPath = strOfficeApp+ "\\CurVer\\";

			RegistryKey rkClassesRoot = Registry.ClassesRoot;
			RegistryKey registryKeyOfficeApp = rkClassesRoot.OpenSubKey(strKeyPath);
			if (registryKeyOfficeApp == null)
			{
				strOfficeVersion = null;
				return 0;
			}
			
			String strCurVer = null;
			String strMinorVersion = null;
			try
			{ 
				// A missing default value makes GetValue return null and ToString throw. The catch
				// then sets "0", so the method returns 0 with the label "Unknown 0".
				strCurVer = registryKeyOfficeApp.GetValue("").ToString();
				int nOffset;
				if (strCurVer != null)
				{
					// Microsoft Office Excel. Application.9		 <-----FIND AFTER Last "."
									
					nOffset = strCurVer.LastIndexOf(".");
					nOffset = nOffset + 1;
					strMinorVersion = strCurVer.Remove(0, nOffset);
				}
			}
			catch ( System.Exception )
			{
				strMinorVersion = "0";
			}
			// The key is closed before parsing, on both the success and catch paths.
			registryKeyOfficeApp.Close();
			// This runs outside the try. Text after the last dot that is not an integer, such as
			// "Application", throws a FormatException to the caller.
			int nMinorVersion = Convert.ToInt32(strMinorVersion);
			switch(nMinorVersion)
			{
				case 6:
					strOfficeVersion = "Office 95";
					break;
				case 8:
					strOfficeVersion = "Office 97";
					break;
				case 9:
					strOfficeVersion = "Office 2000";
					break;
				case 10:
					strOfficeVersion = "Office 2002";
					break;
				case 11:
					strOfficeVersion = "Office 2003";
					break;
				case 12:
					strOfficeVersion = "Office 2007";
					break;
				default:
				{
					// Unlisted numbers above 12 get a generic label. Lower ones become "Unknown"
					// plus the number, for example "Unknown 7".
					if (nMinorVersion > 12)
					{
						strOfficeVersion = "Greater than Office 2007";
					}
					else
					{
						strOfficeVersion = "Unknown "+strMinorVersion;
					}
				}
				break;
			}
			return nMinorVersion;
		}

		/// <summary>
		/// Follows the AppPath value under the HKLM CurrentVersion key and appends an executable
		/// file name. It loads that file with Assembly.LoadFrom to read its assembly version into
		/// strAolVersion. A missing key returns 0 with a null string.
		/// </summary>
		public static int GetAolVersion(ref String strAolVersion)
		{
			int nVersion = 0;
			RegistryKey rkLocalMachine = Registry.LocalMachine;
			RegistryKey RegisteryKeyAol = rkLocalMachine.OpenSubKey(@"SOFTWARE\America Online\America Online\CurrentVersion");
			if (RegisteryKeyAol == null)
			{
				strAolVersion = null;
				return 0;
			}
			
			try
			{ 
				String strValue = "AppPath";
				 // A missing AppPath value gives null, and the concatenation then yields only the
				 // backslash and file name.
				 String strAppPath = (String)RegisteryKeyAol.GetValue(strValue);
				strAppPath += "\\aol.exe";
				Assembly assembly = null;
				// LoadFrom throws for a missing file or one that is not a managed assembly. The
				// bare catch absorbs every such exception.
				assembly = Assembly.LoadFrom(strAppPath);
				if (null != assembly)
				{
					strAolVersion = assembly.GetName().Version.ToString();
				}
				else
					nVersion = 0;
			
				if (strAolVersion == null)
					nVersion = 0;
		
			}
			catch 
			{
				nVersion = 0;
			}
			// The key is closed after the try on every path.
			RegisteryKeyAol.Close();

			return (nVersion);
		}

		/// <summary>
		/// Returns true with a version string when the DLL is found. Loaded modules are checked
		/// first by name, ignoring case. Otherwise the file in the system folder is read, and any
		/// exception gives false.
		/// </summary>
		public static bool GetDllVersion(string strDllName, ref String strDllVersion)
		{
			bool bFound = false;
			Process currentProcess = Process.GetCurrentProcess();
			try
			{
				// Look for the dll in the process, which might not appear if not loaded.
				foreach (ProcessModule thisModule in currentProcess.Modules)
				{
					// Modules lists only the modules loaded at this moment. Names are compared
					// ordinally, ignoring case, so COMCTL32.DLL matches comctl32.dll.
					if (string.Equals(strDllName, thisModule.ModuleName, StringComparison.OrdinalIgnoreCase))
					{
						// A matched module with no FileVersion makes ToString throw. The catch
						// then returns false without trying the system folder.
						strDllVersion = thisModule.FileVersionInfo.FileVersion.ToString();
						bFound = true;
						break;
					}
				}
				if (!bFound)
				{
					// Not found in process so read the version of the file in the system folder.
					// Caveat - this might not report exactly the same as the process load.
					//
					strDllVersion = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, strDllName)).FileVersion;
					if (strDllVersion != null)
						bFound = true;
				}
			}
			catch 
			{
				bFound = false;
			}
			// Releases the Process object's resources on both the success and exception paths.
			if (currentProcess != null)
			{
				currentProcess.Close();
				currentProcess = null;
			}
			return bFound;

		}
	}
}
