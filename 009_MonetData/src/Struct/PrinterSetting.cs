/*
 * Mirrors the Windows DEVMODE printer structure as settable properties, in its member order from
 * the device name (PrinterName) to PanningHeight, plus two integer handles for device names and
 * device mode data. The constructor calls Reset, so a new instance holds 0 handles, empty strings
 * and -1 in every other field. Clone builds such an instance and copies all 37 members over it.
 * The static fields give the two collate values and the collate bit of the Fields mask.
 */
using System;

namespace MonetData.Struct
{
    public class PrinterSetting
    {
        /// <summary>
        /// DEVMODE collate values: 1 turns collation on and 0 turns it off; Reset leaves Collate at
        /// -1, which is neither.
        /// </summary>
        public static Int16 DMCOLLATE_TRUE = 1;

        public static Int16 DMCOLLATE_FALSE = 0;

        public PrinterSetting()
        {
            // Reset runs here, so every DEVMODE number starts at -1 instead of the default 0, and
            // both strings start empty instead of null.
            Reset();
        }

        /// <summary>
        /// The bit of the DEVMODE dmFields mask that marks dmCollate as valid; it is Int64, so
        /// Fields &amp; DM_COLLATE is computed as a 64-bit value.
        /// </summary>
        public static Int64 DM_COLLATE = 0x00008000;

        /// <summary>
        /// Handles are kept as plain 32-bit integers; Clone copies the number, so both instances
        /// hold the same handle value.
        /// </summary>
        public Int32 DevNamesPtr
        {
            set;
            get;
        }

        public Int32 DevModePtr
        {
            set;
            get;
        }

        #region DevMode

        //DevMode
        public string PrinterName
        {
            set;
            get;
        }

        /// <summary>
        /// Each DEVMODE number from here on uses the width that structure gives it: 16 bits for
        /// WORD and short members, 32 bits for DWORD members.
        /// </summary>
        public Int16 SpecVersion
        {
            set;
            get;
        }

        public Int16 DriverVersion
        {
            set;
            get;
        }

        public Int16 Size
        {
            set;
            get;
        }

        public Int16 DriverExtra
        {
            set;
            get;
        }

        /// <summary>
        /// Mask of the DEVMODE fields that hold valid values; test one with a bit such as
        /// DM_COLLATE.
        /// </summary>
        public Int32 Fields
        {
            set;
            get;
        }

        /// <summary>
        /// Orientation code as in PrintOrientationDesc: 1 for portrait, 2 for landscape.
        /// </summary>
        public Int16 Orientation
        {
            set;
            get;
        }

        /// <summary>
        /// DEVMODE paper code, such as 1 for letter or 256 for user-defined, the values
        /// PrintPaperSizeDesc names.
        /// </summary>
        public Int16 PaperSize
        {
            set;
            get;
        }

        /// <summary>
        /// Custom paper length here and width below, in the DEVMODE unit of tenths of a millimeter.
        /// </summary>
        public Int16 PaperLength
        {
            set;
            get;
        }

        public Int16 PaperWidth
        {
            set;
            get;
        }

        public Int16 Scale
        {
            set;
            get;
        }

        public Int16 Copies
        {
            set;
            get;
        }

        public Int16 DefaultSource
        {
            set;
            get;
        }

        public Int16 PrintQuality
        {
            set;
            get;
        }

        /// <summary>
        /// DEVMODE color mode code, an Int16 rather than a color value.
        /// </summary>
        public Int16 Color
        {
            set;
            get;
        }

        public Int16 Duplex
        {
            set;
            get;
        }

        public Int16 YResolution
        {
            set;
            get;
        }

        public Int16 TTOption
        {
            set;
            get;
        }

        /// <summary>
        /// Set from DMCOLLATE_TRUE or DMCOLLATE_FALSE; both are Int16, like this property.
        /// </summary>
        public Int16 Collate
        {
            set;
            get;
        }

        /// <summary>
        /// DEVMODE form name; Reset makes it empty, not null.
        /// </summary>
        public string FormName
        {
            set;
            get;
        }

        public Int16 LogPixels
        {
            set;
            get;
        }

        public Int32 BitsPerPel
        {
            set;
            get;
        }

        public Int32 PelsWidth
        {
            set;
            get;
        }

        public Int32 PelsHeight
        {
            set;
            get;
        }

        public Int32 DisplayFlags
        {
            set;
            get;
        }

        /// <summary>
        /// DEVMODE keeps Nup and DisplayFlags in one union, but here they are separate properties
        /// that Clone and Reset handle one by one.
        /// </summary>
        public Int32 Nup
        {
            set;
            get;
        }

        public Int32 DisplayFrequency
        {
            set;
            get;
        }

        public Int32 ICMMethod
        {
            set;
            get;
        }

        public Int32 ICMIntent
        {
            set;
            get;
        }

        public Int32 MediaType
        {
            set;
            get;
        }

        public Int32 DitherType
        {
            set;
            get;
        }

        public Int32 Reserved1
        {
            set;
            get;
        }

        public Int32 Reserved2
        {
            set;
            get;
        }

        public Int32 PanningWidth
        {
            set;
            get;
        }

        public Int32 PanningHeight
        {
            set;
            get;
        }
        #endregion DevMode

        /// <summary>
        /// Creates an instance, whose constructor runs Reset, then overwrites all 37 members; a
        /// member left off this list would keep its Reset value in the copy.
        /// </summary>
        public PrinterSetting Clone()
        {
            PrinterSetting setting = new PrinterSetting();
            setting.DevNamesPtr = DevNamesPtr;
            setting.DevModePtr = DevModePtr;
            setting.PrinterName = PrinterName;
            setting.SpecVersion = SpecVersion;
            setting.DriverVersion = DriverVersion;
            setting.Size = Size;
            setting.DriverExtra = DriverExtra;
            setting.Fields = Fields;
            setting.Orientation = Orientation;
            setting.PaperSize = PaperSize;
            setting.PaperLength = PaperLength;
            setting.PaperWidth = PaperWidth;
            setting.Scale = Scale;
            setting.Copies = Copies;
            setting.DefaultSource = DefaultSource;
            setting.PrintQuality = PrintQuality;
            setting.Color = Color;
            setting.Duplex = Duplex;
            setting.YResolution = YResolution;
            setting.TTOption = TTOption;
            setting.Collate = Collate;
            setting.FormName = FormName;
            setting.LogPixels = LogPixels;
            setting.BitsPerPel = BitsPerPel;
            setting.PelsWidth = PelsWidth;
            setting.PelsHeight = PelsHeight;
            setting.DisplayFlags = DisplayFlags;
            setting.Nup = Nup;
            setting.DisplayFrequency = DisplayFrequency;
            setting.ICMMethod = ICMMethod;
            setting.ICMIntent = ICMIntent;
            setting.MediaType = MediaType;
            setting.DitherType = DitherType;
            setting.Reserved1 = Reserved1;
            setting.Reserved2 = Reserved2;
            setting.PanningWidth = PanningWidth;
            setting.PanningHeight = PanningHeight;
            return setting;
        }

        /// <summary>
        /// Sets both handles to 0, PrinterName and FormName to empty strings and the other 33
        /// numbers to -1; it can be called at any time to clear a setting in place.
        /// </summary>
        public void Reset()
        {
            DevNamesPtr = 0;
            DevModePtr = 0;
            PrinterName = "";
            SpecVersion = -1;
            DriverVersion = -1;
            Size = -1;
            DriverExtra = -1;
            // As an Int32 mask, -1 is 0xFFFFFFFF, so right after Reset Fields & DM_COLLATE is
            // 0x8000, and every bit reads as set.
            Fields = -1;
            Orientation = -1;
            PaperSize = -1;
            PaperLength = -1;
            PaperWidth = -1;
            Scale = -1;
            Copies = -1;
            DefaultSource = -1;
            PrintQuality = -1;
            Color = -1;
            Duplex = -1;
            YResolution = -1;
            TTOption = -1;
            Collate = -1;
            FormName = "";
            LogPixels = -1;
            BitsPerPel = -1;
            PelsWidth = -1;
            PelsHeight = -1;
            DisplayFlags = -1;
            Nup = -1;
            DisplayFrequency = -1;
            ICMMethod = -1;
            ICMIntent = -1;
            MediaType = -1;
            DitherType = -1;
            Reserved1 = -1;
            Reserved2 = -1;
            PanningWidth = -1;
            PanningHeight = -1;
        }
    }
}
