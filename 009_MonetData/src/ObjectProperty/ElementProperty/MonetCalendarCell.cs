/*
 * Describes one calendar cell: its date, calendar subtype, text, text style and an optional
 * graphic. The constructor creates TextStyle and GraphicStyle, so a new cell has both non-null and
 * CellText null.
 */
using System;
using MonetData.ObjectProperty.Base;
using MonetCalendar;
using MonetData.Enum;

namespace MonetData.ObjectProperty.ElementProperty
{
    public class MonetCalendarCell : ObjectPropertyBase
    {
        public MonetCalendarCell()
        {
            TextStyle = new TextStyle();
            GraphicStyle = new CellGraphicStyle();
        }

        public CalendarSubType CalendarType { get; set; }

        public DateTime CellDate { get; set; }

        public TextStyle TextStyle { get; set; }

        public CellGraphicStyle GraphicStyle { get; set; }

        public string CellText { get; set; }

        /// <summary>
        /// Graphic settings for the cell, kept as public fields rather than properties.
        /// </summary>
        public class CellGraphicStyle
        {
            public bool IsGraphic;

            public float Size;

            public TblHorizontalAlignment HoriAlign;

            public TblVerticalAlignment VertAlign;

            public string ImageAEXPath;

            public Int16 ImageType;
        }
    }
}
