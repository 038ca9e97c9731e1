using System;
using System.Runtime.InteropServices;

namespace Telranix.AddressBook.CommonUtil
{
    /// <summary>
    /// win32apis.
    /// </summary>
    public class Win32APIs
    {
        //DLLImports
        #region Generate use events to synchronizing tasks APIs

        //Constants
        public const UInt32 STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        public const UInt32 SYNCHRONIZE = 0x00100000;
        /// <summary>
        /// The low two bits add the event-specific rights to the standard required rights and
        /// SYNCHRONIZE.
        /// </summary>
        public const UInt32 EVENT_ALL_ACCESS = STANDARD_RIGHTS_REQUIRED | SYNCHRONIZE | 0x3;

        public const UInt32 STATUS_WAIT_0 = 0x00000000;

        /// the state of the specified object is signaled. 
        public const UInt32 WAIT_OBJECT_0 = STATUS_WAIT_0;
        /// The time-out interval elapsed, and the object's state is nonsignaled.
        public const UInt32 WAIT_TIMEOUT = STATUS_WAIT_0 + 258;

        ///< Wait with an INFINATE time, no time out
        public const UInt32 INFINITE = 0xFFFFFFFF;

        /// <summary>
        /// After CreateEvent with a name that is already in use, GetLastError returns this value
        /// and the existing event handle is returned.
        /// </summary>
        public const UInt32 ERROR_ALREADY_EXISTS = 183;

        //Event - Open
        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenEvent(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        //Event - Create
        [DllImport("kernel32.dll")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

        /// <summary>
        /// SetEvent signals the event. A manual-reset event stays signaled until it is reset, while
        /// an auto-reset event releases a single waiter.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetEvent(IntPtr hEvent);

        //Handle - Close
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hHandle);

        //Mutex & Events & Threads & Processes
        [DllImport("kernel32.dll")]
        public static extern UInt32 WaitForMultipleObjects(UInt32 nCount, IntPtr[] lpHandles, bool bWaitAll, UInt32 dwMilliseconds);
        /// <summary>
        /// Pass INFINITE as dwMilliseconds to wait with no time-out.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern UInt32 WaitForSingleObject(IntPtr hHandle, UInt32 dwMilliseconds);

        //Error Handling
        [DllImport("kernel32.dll")]
        public static extern UInt32 GetLastError();

        #endregion

        /// <summary> 
        /// Value of the command parameter of the win32 api HtmlHelp API 
        /// </summary> 
        public enum HTMLHelpCommand
        {
            /// <summary> 
            /// Help topic 
            /// </summary> 
            HH_DISPLAY_TOPIC = 0x0000,

            /// <summary> 
            /// Table of contents in inverted window 
            /// </summary> 
            HH_DISPLAY_TOC = 0x0001,

            /// <summary> 
            /// Alphabetical keyword index in inverted window 
            /// </summary> 
            HH_DISPLAY_INDEX = 0x0002,

            /// <summary> 
            /// Full text searches in inverted window 
            /// </summary> 
            HH_DISPLAY_SEARCH = 0x0003,      

            /// <summary> 
            /// Display context sensitive help window 
            /// </summary> 
            HH_HELP_CONTEXT = 0x000F,

            /// <summary> 
            /// Close all help windows 
            /// </summary> 
            HH_CLOSE_ALL = 0x0012
        }

        /// <summary>
        /// A nonzero invert toggles the caption once between the active and inactive look.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern uint FlashWindow(System.IntPtr hWnd, uint invert);

        /// <summary>
        /// Win32 APIs
        /// </summary>
        /// <param name="hWndCaller">window handle of caller</param>
        /// <param name="helpFile">name of the help file</param>
        /// <param name="command">help command</param>
        /// <param name="data">status depend on command given</param>
        /// <returns>window handle of help</returns>
        [DllImport("hhctrl.ocx", SetLastError = true)]
        public static extern IntPtr HtmlHelp(IntPtr hWndCaller, String helpFile, uint command, int data);    
    }
}
