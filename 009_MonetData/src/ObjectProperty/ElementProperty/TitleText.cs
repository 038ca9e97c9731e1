/*
 * Holds the settings of a title text element: its text, font and style flags, spacing, alignment,
 * and the 2D effect, 3D effect, shape variation, color and custom special effect objects. The
 * constructor creates each nested object and an empty custom surface list, so callers can set
 * their members without null checks; Text and FontName start null. ToString summarizes only the
 * font name, size and Wacky flag.
 */
using System;
using System.Collections.Generic;
using MonetData.ObjectProperty.Base;
using MonetData.ObjectProperty.PropertyStruct;
using MonetData.Struct;

namespace MonetData.ObjectProperty.ElementProperty
{
    public class TitleText : ObjectPropertyBase
    {
        #region Constructor

        //构造
        public TitleText()
        {
            ShapeVariantion = new ShapeVariantion();
            ShapeEffect3D = new ShapeEffect3D();
            ShapeEffect2D = new ShapeEffect2D();
            ColorEffect = new ColorEffect();
            CustomColorSurfaceList = new List<CustomColorSurfaceDesc>();
            CustomSpecialEffect = new CustomSpecialEffect();
        }

        #endregion

        #region Properties

        //属性
        public string Text { get; set; }

        public string FontName { get; set; }

        public Int16 FontSize { get; set; }

        /// <summary>
        /// Wacky, Tilted, Staggered and Vertical are independent flags; nothing here keeps them
        /// exclusive of one another.
        /// </summary>
        public Boolean Wacky { get; set; }

        public Boolean Tilted { get; set; }

        public Boolean Staggered { get; set; }

        public Boolean Vertical { get; set; }

        public Boolean WordWrap { get; set; }

        public Boolean FontBold { get; set; }

        public Boolean FontItalic { get; set; }

        public Boolean FontUnderline { get; set; }

        public Boolean IsFitLetterToFrame { get; set; }

        public Boolean IsFixedToPointSize { get; set; }

        /// <summary>
        /// Whole-number percentage with no range check here; it reads 0 until set.
        /// </summary>
        public int FontWidthPercentage { get; set; }

        public Enum.VertAlignment VertAlign { get; set; }

        public Enum.HorzAlignment HorzAlign { get; set; }

        public Int16 CharSpacing { get; set; }

        public Int16 LineSpacing { get; set; }

        public ShapeEffect2D ShapeEffect2D { get; set; }

        public ShapeEffect3D ShapeEffect3D { get; set; }

        public ShapeVariantion ShapeVariantion { get; set; }

        public ColorEffect ColorEffect { get; set; }

        public List<CustomColorSurfaceDesc> CustomColorSurfaceList { get; set; }

        public CustomSpecialEffect CustomSpecialEffect { get; set; }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // As in BodyText, labels and values after Name are joined without a colon, for example
            // Name:Arial,Size24,WackyFalse...
            return string.Format("Name:{0},Size{1},Wacky{2}...", FontName, FontSize, Wacky);
        }	
        #endregion
    }
}
