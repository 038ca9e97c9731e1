/*
 * Describes a blank layout: whether to draw a border, a layout source string, and item size,
 * spacing and margin values. The constructor sets the source to an empty string and every size,
 * spacing and margin value to -1, so -1 is what each holds until a caller sets it.
 */
using System;
using MonetData.Enum.PrintingConfig;


namespace MonetData.Struct
{
    public class BlankLayoutInfo
    {
        public BlankLayoutInfo()
        {
            MakeBorder = false;
            LayoutSource = "";
            tlItemWidth = -1;
            tlItemHeight = -1;
            tlHorizontalSpacing = -1;
            tlVerticalSpacing = -1;
            tlMarginTop = -1;
            tlMarginLeft = -1;
            tlMarginBottom = -1;
            tlMarginRight = -1;
        }

        public Boolean MakeBorder { get; set; }

        public string LayoutSource { get; set; }

        public Int32 tlItemWidth { get; set; }
        
        public Int32 tlItemHeight { get; set; }

        public Int32 tlHorizontalSpacing { get; set; }

        public Int32 tlVerticalSpacing { get; set; }

        public Int32 tlMarginTop { get; set; }

        public Int32 tlMarginLeft { get; set; }

        public Int32 tlMarginBottom { get; set; }

        public Int32 tlMarginRight { get; set; }
    }
}
