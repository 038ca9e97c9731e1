/*
 * Holds a vector graphic's path link, color effect, custom surface colors and shape variation. The
 * constructor creates ColorEffect and the surface list but not ShapeVariantion, so that property
 * is null until assigned.
 */
using System.Collections.Generic;
using MonetData.ObjectProperty.Base;
using MonetData.ObjectProperty.PropertyStruct;
using MonetData.Struct;

namespace MonetData.ObjectProperty.ElementProperty
{
    public class VectorGraphic : ObjectPropertyBase
    {
        #region Constructor

        //构造
        public VectorGraphic()
        {
            ColorEffect = new ColorEffect();
            CustomColorSurfaceList = new List<CustomColorSurfaceDesc>();
        }
        #endregion

        #region Properties

        //属性
        public ColorEffect ColorEffect { get; set; }

        public List<CustomColorSurfaceDesc> CustomColorSurfaceList { get; set; }

        public string PathLink { get; set; }

        public ShapeVariantion ShapeVariantion { get; set; }
        #endregion

    }
}
