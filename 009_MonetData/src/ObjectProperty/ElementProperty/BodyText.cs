/*
 * Holds the font, frame margin, vertical alignment, rotation and color settings of a body text
 * element as plain settable properties. The constructor creates the ColorEffect and an empty
 * custom surface list, so both start non-null, while FontName starts null. ToString reports only
 * the font name, size and bold flag.
 */
using System;
using System.Collections.Generic;
using MonetData.ObjectProperty.Base;
using MonetData.ObjectProperty.PropertyStruct;
using MonetData.Struct;

namespace MonetData.ObjectProperty.ElementProperty
{
    public class BodyText : ObjectPropertyBase
    {
        /// <summary>
        /// Four text block rotations in quarter turns; Angle0, value 0, is what
        /// TextBlockRotateAngle holds until set.
        /// </summary>
        public enum RotateAngle 
        {
            Angle0, 
            Angle90,
            Angle180, 
            Angle270
        }

        #region Constructor

        //构造
        public BodyText()
        {
            ColorEffect = new ColorEffect();
            CustomColorSurfaceList = new List<CustomColorSurfaceDesc>();
        }

        #endregion

        #region Properties

        //属性
        public string FontName { get; set; }

        public Int16 FontSize { get; set; }

        public Boolean FontBold { get; set; }

        public Boolean FontItalic { get; set; }

        public Boolean FontUnderline { get; set; }

        public int FrameMarginLeft { get; set; }

        public int FrameMarginRight { get; set; }

        public int FrameMarginTop { get; set; }

        public int FrameMarginBottom { get; set; }

        public Enum.VertAlignment VertAlign { get; set; }

        public RotateAngle TextBlockRotateAngle { get; set; }

        public ColorEffect ColorEffect { get; set; }

        public List<CustomColorSurfaceDesc> CustomColorSurfaceList { get; set; }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Labels and values after Name are joined without a colon, so a 12-point bold Arial
            // font prints as Name:Arial,Size12,BoldTrue...
            return string.Format("Name:{0},Size{1},Bold{2}...", FontName, FontSize, FontBold);
        }	
        #endregion

    }
}
