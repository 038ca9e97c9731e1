/*
 * Records a raster graphic's photo file path and shape variation; the constructor creates the
 * ShapeVariantion, so it is non-null on a new instance, while PhotoFilePath starts null.
 */
using System;
using MonetData.ObjectProperty.Base;
using MonetData.ObjectProperty.PropertyStruct;

namespace MonetData.ObjectProperty.ElementProperty
{
    public class RasterGraphic : ObjectPropertyBase
    {
        #region Constructor

        //构造
        public RasterGraphic()
        {
            ShapeVariantion = new ShapeVariantion();
        }

        #endregion

        #region Properties

        //属性

        public String PhotoFilePath { get; set; }

        public ShapeVariantion ShapeVariantion { get; set; }

        #endregion
    }
}
