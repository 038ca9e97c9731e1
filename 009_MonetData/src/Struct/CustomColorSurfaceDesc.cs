/*
 * Pairs a numeric identifier and a name with a WPF Color for one custom color surface; the only
 * constructor requires all three values.
 */
using System;
using System.Windows.Media;

namespace MonetData.Struct
{
    public class CustomColorSurfaceDesc
    {
        #region Constructor

        //构造
        public CustomColorSurfaceDesc(int ID, string Name, Color Color)
        {
            IdentifyID = ID;
            SurfaceName = Name;
            SurfaceColor = Color;
        }
        #endregion

        #region Properties

        //属性
        public int IdentifyID { get; set; }

        public String SurfaceName { get; set; }

        public Color SurfaceColor { get; set; }
        #endregion
    }
}
