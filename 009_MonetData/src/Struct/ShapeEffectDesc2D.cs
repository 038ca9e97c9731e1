/*
 * Describes a 2D shape effect choice by ID, name and image index; ClientIcon starts null until a
 * caller assigns a bitmap.
 */
using System;
using System.Windows.Media.Imaging;

namespace MonetData.Struct
{
    public class ShapeEffectDesc2D
    {
        #region Constructor/Finalizer

        //构造/析构
        public ShapeEffectDesc2D(string id, string name, Int32 imageIndex)
        {
            ClientIcon = null;
            ID = id;
            Name = name;
            ImageIndex = imageIndex;
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public BitmapSource ClientIcon { get; set; }

        public System.String ID { get; set; }

        public System.String Name { get; set; }

        public Int32 ImageIndex { get; set; }
        #endregion Properties
    }
}
