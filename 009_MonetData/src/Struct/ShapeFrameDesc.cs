/*
 * Describes a frame shape choice by integer ID, with a bitmap icon that the constructor leaves
 * null.
 */
using System;
using System.Windows.Media.Imaging;

namespace MonetData.Struct
{
    public class ShapeFrameDesc
    {
        #region Constructor/Finalizer

        //构造/析构
        public ShapeFrameDesc(Int32 id)
        {
            ID = id;
            ClientIcon = null;
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public Int32 ID { get; set; }

        public BitmapSource ClientIcon { get; set; }
        #endregion Properties
    }
}
