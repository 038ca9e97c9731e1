/*
 * Fixed settings for an event-logging component: registry key paths, the text of a join-or-decline
 * consent prompt, per-product registry rows, log file limits, field widths for a binary log header
 * and event block, and element names for an XML log form. Two private enums hold numeric event
 * types and event IDs. LoadEventTypeAndID pairs them into the shared static eventTable, keyed by
 * Event values, so a caller can turn an Event into the two numbers each record carries. The table
 * stays empty until LoadEventTypeAndID runs, so that call must come before any lookup. The public
 * int constants for startup, shutdown, OS, hardware and rating events repeat the numbers of the
 * matching enum members, so keep the two sets in step when changing either.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

using UserExperience;

namespace UserExperience
{
    /// <summary>
    /// Every member is const or static, so no instance is needed. Const values are copied into
    /// calling assemblies at build time, so changing one means rebuilding every assembly that reads
    /// it. eventTable is the only member whose contents change at run time.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// A compile-time constant set to false, so any test of it always takes the false branch
        /// until it is edited and rebuilt.
        /// </summary>
        public const bool regCheck = false;

        /// <summary>
        /// The doubled backslash is a C# escape, so the stored path contains one separator and
        /// names two levels.
        /// </summary>
        public const string productRegKey = "Software\\WelriDex";
        public const string preferenceRegKey = "Preferences";
        public const string userExpName = "UserExperience";
        /// <summary>
        /// Consent prompt text: a question, an explanatory paragraph, and the labels for the join
        /// and decline choices on the two lines after it.
        /// </summary>
        public const string messageUEQuestion = "Do you want to join the Telranix Customer Experience Improvement Program?";
        public const string messageUEExplanation = "The program collects information about computer hardware and how you use Telranix products,without interrupting you. This helps Telranix identify which features to improve. No information collected is used to identify or contact you.";
        public const string messageSelectJoin = "Join the Telranix Customer Experience Improvement Program";
        public const string messageSelectNoJoin = "I don't want to join the program at this time";

        /// <summary>
        /// Each row holds a product name, a version string and a registry subpath, for example
        /// productSubRegKey[1, 1] is "23.0". The subpath strings use the same escaped single
        /// backslash as productRegKey. Rows 0 and 2 carry the same subpath, and the subpath in row
        /// 1 is only the product name with no version segment. readonly fixes the array reference
        /// only; its cells can still be assigned.
        /// </summary>
        public static readonly string[,] productSubRegKey = new string[3, 3] 
                                                       { { "Scrapbook Factory Deluxe", "5.0", "Scrapbook Factory Deluxe\\5.0" },
                                                         { "Print Artist Gold", "23.0", "Print Artist Gold" },
                                                         { "ApplicationTest", "1.0", "Scrapbook Factory Deluxe\\5.0" } };

        public const int systemRateInfoLength = 10;
        public const int subComponentInfoLength = 100;
        public const int userInfoLength = 500;

        public const int syncWaitLimit = 1000;

        public const string companyName = "WelriDex";
        /// <summary>
        /// Log storage settings: folder name, format name, per-file size limit, file count limit
        /// and a zip switch. If the writer enforces both limits, 15 files of at most 32768 each
        /// bound the total at 491,520 in whatever unit size is measured.
        /// </summary>
        public const string logFileFolderName = "UElog";
        public const string logFileFormat = "Binary";
        public const int logFileSizeLimit = 32768;
        public const int logFileNumberLimit = 15;
        public const bool zipFormat = false;

        /// <summary>
        /// Event type codes 1 and 2 equal EventType.STARTUP and EventType.SHUTDOWN, and 3 and 4
        /// equal the numbers of EventType.APPLICATIONNAME and EventType.APPLICATIONVERSION.
        /// </summary>
        public const int startupType = 1;
        public const int shutdownType = 2;
        public const int productEventType = 3;
        public const int userEventType = 4;

        /// <summary>
        /// Type 5 and IDs 500 to 503 are the same numbers eventTable gives to the OS_INFO, OS_SP,
        /// OS_VER and OS_BUILDNUM entries, for example OS_SP maps to {5, 501}.
        /// </summary>
        public const int osEventType = 5;
        public const int osNameEventID = 500;
        public const int osSPEventID = 501;
        public const int osVerEventID = 502;
        public const int osBuildEventID = 503;

        /// <summary>
        /// Type 6 covers CPU, memory, disk, video, CPU count and network connection IDs 510 to 516,
        /// and also the screen IDs 517 to 521. eventTable files the screen entries under this same
        /// hardware type rather than a type of their own.
        /// </summary>
        public const int hwEventType = 6;
        public const int hwCPUEventID = 510;
        public const int hwMemEventID = 511;
        public const int hwDiskEventID = 512;
        public const int hwVideoEventID = 513;
        public const int hwNumCPUEventID = 514;
        public const int netConnDescEventID = 515;
        public const int netConnNameEventID = 516;
        public const int scrNumEventID = 517;
        public const int scrOrientEventID = 518;
        public const int scrResolutionEventID = 519;
        public const int scrBitsPixelEventID = 520;
        public const int scrDPIEventID = 521;

        /// <summary>
        /// Rating type 8 matches EventType.PCRATINGS; 7 is left out here and belongs to
        /// USERIDENTIFICATION in the enum.
        /// </summary>
        public const int rateEventType = 8;
        public const int rateSysEventID = 530;
        public const int rateSubEventID = 531;

        /// <summary>
        /// Widths of the fixed fields of a log file header, with headerTotalLength giving the size
        /// of the whole header. They are short except blockLength, which is int.
        /// </summary>
        public const short headerTotalLength = 120;
        public const short fileIDLength = 10;
        public const string fileID = "Telranix";
        public const short userIDLength = 36;
        public const short productIDLength = 4;
        public const short productVerLength = 20;
        public const short instanceIDLength = 36;
        public const short blockSizeLength = 4;
        public const short dateTimeLength = 14;
        /// <summary>
        /// If the type and ID are written as 2-byte integers, the largest number used here, 531,
        /// fits easily within 16 bits.
        /// </summary>
        public const short eventTypeLength = 2;
        public const short eventIDLength = 2;
        /// <summary>
        /// 22 equals 4 + 14 + 2 + 2, the sum of blockSizeLength, dateTimeLength, eventTypeLength
        /// and eventIDLength, so it must change whenever any of those widths changes.
        /// </summary>
        public const int blockLength = 22;

        /// <summary>
        /// Used as the target and data of a processing instruction, these two strings form the
        /// declaration &lt;?xml version='1.0' encoding='utf-8'?&gt;.
        /// </summary>
        public const string xmlTarget = "xml";
        public const string xmlPIData = "version='1.0' encoding='utf-8'";
        /// <summary>
        /// Root element name, plus the attribute name and value written on it.
        /// </summary>
        public const string xmlRootTag = "LogEventData";
        public const string xmlCompanyAttribute = "author";
        public const string xmlCompanyName = "Telranix";
        /// <summary>
        /// Element names for the file creation time and for the header fields, which mirror the
        /// binary header: user, product, product version and instance.
        /// </summary>
        public const string xmlTimeElement = "CreationTime";
        public const string xmlLogFileElement = "LogFile";
        public const string xmlUserID = "UserID";
        public const string xmlProductID = "ProductID";
        public const string xmlProductVersion = "ProductVersion";
        public const string xmlInstanceID = "InstanceID";
        /// <summary>
        /// Each event becomes one EventDataBlock element holding its date-time, type, ID and
        /// message.
        /// </summary>
        public const string xmlEventDataBlock = "EventDataBlock";
        public const string xmlEventDataTime = "EventDateTime";
        public const string xmlEventType = "EventType";
        public const string xmlEventID = "EventID";
        public const string xmlEventMessage = "EventMessage";

        /// <summary>
        /// Private, so code outside this class sees these numbers only through eventTable values or
        /// the public int constants. Values are explicit, 9 is unused, and HELP jumps to 80.
        /// </summary>
        private enum EventType
        {
            STARTUP = 1,
            SHUTDOWN = 2,
            APPLICATIONNAME = 3,
            APPLICATIONVERSION = 4,
            OPERATESYSTEM = 5,
            HARDWAREINFO = 6,
            USERIDENTIFICATION = 7,
            PCRATINGS = 8,
            /// <summary>
            /// eventTable gives type 10 to nine entries: LAYOUT_SELECT, LAYOUT_ADDFAVORITE,
            /// LAYOUT_REMOVEFAVORITE, GRAPHIC_ADDFROMFILE, GRAPHIC_ADDFROMLIBRARY,
            /// GRAPHIC_ADJUSTOPACITY, BACKGROUND_SET, EFFECT_SELECT and GALLERY_SELECT. The other
            /// command entries get type 11.
            /// </summary>
            COMMANDWITHCONTENT = 10,
            COMMAND = 11,
            /// <summary>
            /// Type used for the five HELP_* IDs 61 to 65.
            /// </summary>
            HELP = 80
        };

        /// <summary>
        /// IDs are grouped by feature in runs of tens, 500s for OS and hardware and 530s for
        /// ratings. Every value in this enum is distinct, so an ID alone picks out one entry. A new
        /// member must not reuse a number already here.
        /// </summary>
        private enum EventID
        {
            /// <summary>
            /// Used as the ID for STARTUP and SHUTDOWN, where the type alone carries the meaning.
            /// </summary>
            IGNORABLE = 0,

            LAYOUT_SELECT = 1,
            LAYOUT_ADDFAVORITE = 2,
            LAYOUT_REMOVEFAVORITE = 3,
            LAYOUT_REMOVEALLFAVORITES = 4,    

            GRAPHIC_ADDFROMFILE =  11,    
            GRAPHIC_ADDFROMLIBRARY = 12,
            GRAPHIC_ADJUSTOPACITY = 13,
            GRAPHIC_ADJUSTCOLOR = 14,
            GRAPHIC_FLAWFIXER = 15,
            GRAPHIC_FOCUSTONE = 16,
            GRAPHIC_IMAGELAYOUT = 17,
            GRAPHIC_PAINTTOOLS = 18,
            GRAPHIC_SPECIALEFFECTS = 19,
            GRAPHIC_RESHAPE = 20,
            GRAPHIC_ADDFROMCAMERA = 21,    
            GRAPHIC_ADDFROMIPHOTO = 22,
            
            BACKGROUND_SET = 31,    
            BACKGROUND_CLEAR = 32,    
            BORDER_ADD = 33,    
            BORDER_EDIT = 34,
    
            TEXT_ADD = 41,    
            TEXT_EDIT = 42,    
            SENTIMENT_ADD = 43,
            EFFECT_SELECT = 44,
            GALLERY_SELECT = 45,
        
            EXPORT_IMAGE = 51,
            EXPORT_HTML = 52,
            EXPORT_PDF = 53,
            EXPORT_ECARD = 54,
            
            HELP_USERGUIDE = 61,   
            HELP_WEBSITE = 62,    
            HELP_TUTORIAL = 63,    
            HELP_TOPIC = 64,  
            HELP_SEARCH = 65,  
            
            OPTION_SHOWWELCOME = 71,
            OPTION_RUNREMINDER = 72,
            OPTION_UNIT = 73,
            OPTION_RULERS = 74,
            OPTION_SNAPPING_SNAPTOGRID = 75,
            OPTION_TOOLBAR = 76,    
            OPTION_STATUSBAR = 77,
            ARRANGE_ALIGN = 81,
            ARRANGE_ROTATE = 82,
            ARRANGE_FLIP = 83,
            ARRANGE_ZORDER = 84,
            ARRANGE_GROUP = 85,

            MAILMERGE = 100,    
            PRINT = 101,    
            PRINTPREVIEW = 102,    
            PAGESETUP = 103,    
            PRINTWIZARD = 104,    
            ADDRESSBOOK = 105,    
            CHANGESTOCK = 106,    
            SENDVIAEMAIL = 107,
            
            GRAPHIC_INSERT_BASICSHAPES = 110,
            GRAPHIC_INSERT_TRIANGLE = 111,
            GRAPHIC_INSERT_ELLIPSE = 112,
            GRAPHIC_INSERT_RECTANGLE = 113,
            GRAPHIC_INSERT_FILL = 114,
            GRAPHIC_INSERT_FRAME = 115,
            GRAPHIC_INSERT_FILL_BACKGROUND = 116,
            GRAPHIC_INSERT_PHOTOFRAME = 117,

            /// <summary>
            /// These IDs equal the public osNameEventID through scrDPIEventID constants and
            /// rateSysEventID and rateSubEventID, number for number.
            /// </summary>
            OS_INFO = 500,
            OS_SP = 501,
            OS_VER = 502,
            OS_BUILDNUM = 503,
    
            HW_CPU_INFO = 510,
            HW_MEM_SIZE = 511,
            HW_HD_SIZE = 512,
            HW_VIDEO_INFO = 513,
            HW_CPU_NUM = 514,
            HW_CONN_DESC = 515,
            HW_CONN_NAME = 516,
    
            SCR_NUM = 517,
            SCR_ORIENT = 518,
            SCR_RESOLUTION = 519,
            SCR_BITSPIXEL = 520,
            SCR_DPI = 521,
    
            SYS_RATE_SCORE = 530,    
            SYS_RATE_INFO = 531,

        };

        /// <summary>
        /// Maps each Event to a two-element array: index 0 is the type and index 1 is the ID. It
        /// starts empty. Reading a key with the indexer before LoadEventTypeAndID has run, or
        /// reading a key that was never added, throws KeyNotFoundException; TryGetValue returns
        /// false instead.
        /// </summary>
        public static Dictionary<Event, int[]> eventTable = new Dictionary<Event, int[]>();

        /// <summary>
        /// Builds one {type, ID} array per event from the private enums and adds 82 entries to
        /// eventTable in a single pass.
        /// </summary>
        public static void LoadEventTypeAndID()
        {
            // Makes repeat calls do nothing. Without this guard, a second call would throw
            // ArgumentException on the first Add, because Dictionary.Add rejects a key already
            // present. If other code has already put any entry into the table, the whole load is
            // skipped.
            if (eventTable.Count == 0)                
            {
                // Startup maps to {1, 0} and shutdown to {2, 0}.
                int[] startupEvent = new int[2] {(int)EventType.STARTUP, (int)EventID.IGNORABLE};
                int[] shutdownEvent = new int[2] {(int)EventType.SHUTDOWN, (int)EventID.IGNORABLE};

                // OS entries pair type 5 with IDs 500 to 503.
                int[] OSEvent = new int[2] { (int)EventType.OPERATESYSTEM, (int)EventID.OS_INFO };
                int[] OSspEvent = new int[2] { (int)EventType.OPERATESYSTEM, (int)EventID.OS_SP };
                int[] OSversionEvent = new int[2] { (int)EventType.OPERATESYSTEM, (int)EventID.OS_VER };
                int[] OSbuildEvent = new int[2] { (int)EventType.OPERATESYSTEM, (int)EventID.OS_BUILDNUM };

                // Hardware entries pair type 6 with IDs 510 to 516, for example HW_MEM_SIZE maps
                // to {6, 511}.
                int[] HWCPUEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_CPU_INFO };
                int[] HWMEMEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_MEM_SIZE };
                int[] HWDiskEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_HD_SIZE };
                int[] HWVideoEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_VIDEO_INFO };
                int[] HWNumCPUEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_CPU_NUM };
                int[] HWConnDescEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_CONN_DESC };
                int[] HWConnNameEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.HW_CONN_NAME };

                // Screen entries also use type 6 with IDs 517 to 521, for example SCR_DPI maps to
                // {6, 521}.
                int[] ScreenNumEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.SCR_NUM };
                int[] ScreenOrientationEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.SCR_ORIENT };
                int[] ScreenResEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.SCR_RESOLUTION };
                int[] ScreenBitsPixEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.SCR_BITSPIXEL };
                int[] ScreenDPIEvent = new int[2] { (int)EventType.HARDWAREINFO, (int)EventID.SCR_DPI };

                // Ratings use type 8: SYS_RATE_SCORE maps to {8, 530} and SYS_RATE_INFO to {8,
                // 531}.
                int[] rateSysEvent = new int[2] { (int)EventType.PCRATINGS, (int)EventID.SYS_RATE_SCORE };
                int[] rateSubEvent = new int[2] { (int)EventType.PCRATINGS, (int)EventID.SYS_RATE_INFO };
                // LAYOUT_SELECT maps to {10, 1}.
                int[] layoutSelectEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.LAYOUT_SELECT };
                int[] layoutAddFavoriteEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.LAYOUT_ADDFAVORITE };

                int[] layoutRemoveFavoriteEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.LAYOUT_REMOVEFAVORITE };
                // Unlike the three layout entries before it, this one uses type 11, giving {11,
                // 4}.
                int[] layoutRemoveAllFavoriteEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.LAYOUT_REMOVEALLFAVORITES };
                int[] graphicAddFromFileEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.GRAPHIC_ADDFROMFILE };
                int[] graphicAddFromLibraryEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.GRAPHIC_ADDFROMLIBRARY };
                int[] graphicAdjustOpacityEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.GRAPHIC_ADJUSTOPACITY };
                // GRAPHIC_ADJUSTCOLOR maps to {11, 14}, while GRAPHIC_ADJUSTOPACITY just above
                // maps to {10, 13}.
                int[] graphicAdjustColorEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_ADJUSTCOLOR };

                int[] graphicFlawFixerEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_FLAWFIXER };
                int[] graphicFocusToneEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_FOCUSTONE };
                int[] graphicImageLayoutEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_IMAGELAYOUT };
                int[] graphicPaintToolsEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_PAINTTOOLS };
                int[] graphicSpecialEffectsEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_SPECIALEFFECTS };
                int[] graphicReShapeEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_RESHAPE };

                int[] graphicAddFromCameraEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_ADDFROMCAMERA };
                int[] graphicAddFromIPhotoEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_ADDFROMIPHOTO };

                // BACKGROUND_SET maps to {10, 31}; the clear, border, text and sentiment entries
                // after it use type 11.
                int[] backgroundSetEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.BACKGROUND_SET };
                int[] backgroundClearEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.BACKGROUND_CLEAR };
                int[] borderAddEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.BORDER_ADD };
                int[] borderEditEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.BORDER_EDIT };

                int[] textAddEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.TEXT_ADD };
                int[] textEditEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.TEXT_EDIT };
                int[] sentimentAddEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.SENTIMENT_ADD };
                int[] effectSelectEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.EFFECT_SELECT };
                int[] gallerySelectEvent = new int[2] { (int)EventType.COMMANDWITHCONTENT, (int)EventID.GALLERY_SELECT };

                int[] exportImageEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.EXPORT_IMAGE };
                int[] exportHTMLEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.EXPORT_HTML };
                int[] exportPDFEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.EXPORT_PDF };
                int[] exportECardEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.EXPORT_ECARD };

                // Help entries pair type 80 with IDs 61 to 65, for example HELP_SEARCH maps to
                // {80, 65}.
                int[] HelpUserGuideEvent = new int[2] { (int)EventType.HELP, (int)EventID.HELP_USERGUIDE };
                int[] HelpWebSiteEvent = new int[2] { (int)EventType.HELP, (int)EventID.HELP_WEBSITE };
                int[] HelpTutorialEvent = new int[2] { (int)EventType.HELP, (int)EventID.HELP_TUTORIAL };
                int[] HelpTopicEvent = new int[2] { (int)EventType.HELP, (int)EventID.HELP_TOPIC };
                int[] HelpSearchEvent = new int[2] { (int)EventType.HELP, (int)EventID.HELP_SEARCH };

                // Options, arrange, print-related and shape entries all use type 11, with IDs 71
                // to 77, 81 to 85, 100 to 107 and 110 to 117.
                int[] optionShowWelcomeEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_SHOWWELCOME };
                int[] optionRunReminderEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_RUNREMINDER };
                int[] optionUnitEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_UNIT };
                int[] optionRulersEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_RULERS };
                int[] optionSnappingSnapToGridEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_SNAPPING_SNAPTOGRID };
                int[] optionToolbarEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_TOOLBAR };
                int[] optionStatusbarEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.OPTION_STATUSBAR };

                int[] arrangeAlignEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.ARRANGE_ALIGN };
                int[] arrangeRotateEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.ARRANGE_ROTATE };
                int[] arrangeFlipEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.ARRANGE_FLIP };
                int[] arrangeZOrderEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.ARRANGE_ZORDER };
                int[] arrangeGroupEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.ARRANGE_GROUP };

                int[] mailMergeEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.MAILMERGE };
                int[] printEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.PRINT };
                int[] printPreviewEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.PRINTPREVIEW };
                int[] pageSetupEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.PAGESETUP };
                int[] printWizardEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.PRINTWIZARD };
                int[] addressBookEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.ADDRESSBOOK };
                int[] changeStockEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.CHANGESTOCK };
                int[] sendViaEmailEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.SENDVIAEMAIL };

                int[] insertBasicShapeEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_BASICSHAPES }; // BasicShapes
                int[] insertTriangleEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_TRIANGLE }; //Triangle
                int[] insertEllipseEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_ELLIPSE }; //Ellipse
                int[] insertRectangleEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_RECTANGLE }; //Rectangle
                int[] insertFillEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_FILL }; //Fill
                int[] insertFrameEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_FRAME }; //Frame
                int[] insertFillBackgroundEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_FILL_BACKGROUND }; //Fill Background
                int[] insertPhotoFrameEvent = new int[2] { (int)EventType.COMMAND, (int)EventID.GRAPHIC_INSERT_PHOTOFRAME }; //PhotoFrame

                // Each Event key receives the array built from the EventID member of the same
                // name; only STARTUP and SHUTDOWN pair with IGNORABLE. Adding an event takes an
                // EventID member, an array and an Add here. A key listed twice would make Add
                // throw, which leaves the table partly filled, and the Count guard would then skip
                // every later load.
                eventTable.Add(Event.STARTUP, startupEvent);
                eventTable.Add(Event.SHUTDOWN, shutdownEvent);
                eventTable.Add(Event.OS_INFO, OSEvent);
                eventTable.Add(Event.OS_SP, OSspEvent);
                eventTable.Add(Event.OS_VER, OSversionEvent);
                eventTable.Add(Event.OS_BUILDNUM, OSbuildEvent);
                eventTable.Add(Event.HW_CPU_INFO, HWCPUEvent);
                eventTable.Add(Event.HW_MEM_SIZE, HWMEMEvent);
                eventTable.Add(Event.HW_HD_SIZE, HWDiskEvent);
                eventTable.Add(Event.HW_VIDEO_INFO, HWVideoEvent);
                eventTable.Add(Event.HW_CPU_NUM, HWNumCPUEvent);
                eventTable.Add(Event.HW_CONN_DESC, HWConnDescEvent);
                eventTable.Add(Event.HW_CONN_NAME, HWConnNameEvent);
                eventTable.Add(Event.SCR_NUM, ScreenNumEvent);
                eventTable.Add(Event.SCR_ORIENT, ScreenOrientationEvent);
                eventTable.Add(Event.SCR_RESOLUTION, ScreenResEvent);
                eventTable.Add(Event.SCR_BITSPIXEL, ScreenBitsPixEvent);
                eventTable.Add(Event.SCR_DPI, ScreenDPIEvent);
                eventTable.Add(Event.SYS_RATE_SCORE, rateSysEvent);
                eventTable.Add(Event.SYS_RATE_INFO, rateSubEvent);
                eventTable.Add(Event.LAYOUT_SELECT, layoutSelectEvent);
                eventTable.Add(Event.LAYOUT_ADDFAVORITE, layoutAddFavoriteEvent);
                eventTable.Add(Event.LAYOUT_REMOVEFAVORITE, layoutRemoveFavoriteEvent);
                eventTable.Add(Event.LAYOUT_REMOVEALLFAVORITES, layoutRemoveAllFavoriteEvent);
                eventTable.Add(Event.GRAPHIC_ADDFROMFILE, graphicAddFromFileEvent);
                eventTable.Add(Event.GRAPHIC_ADDFROMLIBRARY, graphicAddFromLibraryEvent);
                eventTable.Add(Event.GRAPHIC_ADJUSTOPACITY, graphicAdjustOpacityEvent);
                eventTable.Add(Event.GRAPHIC_ADJUSTCOLOR, graphicAdjustColorEvent);
                eventTable.Add(Event.GRAPHIC_FLAWFIXER, graphicFlawFixerEvent);
                eventTable.Add(Event.GRAPHIC_FOCUSTONE, graphicFocusToneEvent);
                eventTable.Add(Event.GRAPHIC_IMAGELAYOUT, graphicImageLayoutEvent);
                eventTable.Add(Event.GRAPHIC_PAINTTOOLS, graphicPaintToolsEvent);
                eventTable.Add(Event.GRAPHIC_SPECIALEFFECTS, graphicSpecialEffectsEvent);
                eventTable.Add(Event.GRAPHIC_RESHAPE, graphicReShapeEvent);
                eventTable.Add(Event.GRAPHIC_ADDFROMCAMERA, graphicAddFromCameraEvent);
                eventTable.Add(Event.GRAPHIC_ADDFROMIPHOTO, graphicAddFromIPhotoEvent);
                eventTable.Add(Event.BACKGROUND_SET, backgroundSetEvent);
                eventTable.Add(Event.BACKGROUND_CLEAR, backgroundClearEvent);
                eventTable.Add(Event.BORDER_ADD, borderAddEvent);
                eventTable.Add(Event.BORDER_EDIT, borderEditEvent);
                eventTable.Add(Event.TEXT_ADD, textAddEvent);
                eventTable.Add(Event.TEXT_EDIT, textEditEvent);
                eventTable.Add(Event.SENTIMENT_ADD, sentimentAddEvent);
                eventTable.Add(Event.EFFECT_SELECT, effectSelectEvent);
                eventTable.Add(Event.GALLERY_SELECT, gallerySelectEvent);
                eventTable.Add(Event.EXPORT_IMAGE, exportImageEvent);
                eventTable.Add(Event.EXPORT_HTML, exportHTMLEvent);
                eventTable.Add(Event.EXPORT_PDF, exportPDFEvent);
                eventTable.Add(Event.EXPORT_ECARD, exportECardEvent);
                eventTable.Add(Event.HELP_USERGUIDE, HelpUserGuideEvent);
                eventTable.Add(Event.HELP_WEBSITE, HelpWebSiteEvent);
                eventTable.Add(Event.HELP_TUTORIAL, HelpTutorialEvent);
                eventTable.Add(Event.HELP_TOPIC, HelpTopicEvent);
                eventTable.Add(Event.HELP_SEARCH, HelpSearchEvent);
                eventTable.Add(Event.OPTION_SHOWWELCOME, optionShowWelcomeEvent);
                eventTable.Add(Event.OPTION_RUNREMINDER, optionRunReminderEvent);
                eventTable.Add(Event.OPTION_UNIT, optionUnitEvent);
                eventTable.Add(Event.OPTION_RULERS, optionRulersEvent);
                eventTable.Add(Event.OPTION_SNAPPING_SNAPTOGRID, optionSnappingSnapToGridEvent);
                eventTable.Add(Event.OPTION_TOOLBAR, optionToolbarEvent);
                eventTable.Add(Event.OPTION_STATUSBAR, optionStatusbarEvent);
                eventTable.Add(Event.ARRANGE_ALIGN, arrangeAlignEvent);
                eventTable.Add(Event.ARRANGE_ROTATE, arrangeRotateEvent);
                eventTable.Add(Event.ARRANGE_FLIP, arrangeFlipEvent);
                eventTable.Add(Event.ARRANGE_ZORDER, arrangeZOrderEvent);
                eventTable.Add(Event.ARRANGE_GROUP, arrangeGroupEvent);
                eventTable.Add(Event.MAILMERGE, mailMergeEvent);
                eventTable.Add(Event.PRINT, printEvent);
                eventTable.Add(Event.PRINTPREVIEW, printPreviewEvent);
                eventTable.Add(Event.PAGESETUP, pageSetupEvent);
                eventTable.Add(Event.PRINTWIZARD, printWizardEvent);
                eventTable.Add(Event.ADDRESSBOOK, addressBookEvent);
                eventTable.Add(Event.CHANGESTOCK, changeStockEvent);
                eventTable.Add(Event.SENDVIAEMAIL, sendViaEmailEvent);
                // Final group: shape insertion entries, {11, 110} through {11, 117}.
                eventTable.Add(Event.GRAPHIC_INSERT_BASICSHAPES, insertBasicShapeEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_TRIANGLE, insertTriangleEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_ELLIPSE, insertEllipseEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_RECTANGLE, insertRectangleEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_FILL, insertFillEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_FRAME, insertFrameEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_FILL_BACKGROUND, insertFillBackgroundEvent);
                eventTable.Add(Event.GRAPHIC_INSERT_PHOTOFRAME, insertPhotoFrameEvent);
            }
        }

    }
}
