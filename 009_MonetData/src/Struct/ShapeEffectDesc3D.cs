/*
 * Describes a 3D shape effect choice by ID, name, image index and four integer parameters, Var0 to
 * Var3, with ClientIcon null until assigned. The parameter names match those of ShapeEffect3D,
 * which holds a chosen 3D effect on a TitleText.
 */
using System;
using System.Windows.Media.Imaging;

namespace MonetData.Struct
{
    public class ShapeEffectDesc3D
    {
        #region Constructor/Finalizer

        //构造/析构
        public ShapeEffectDesc3D(string id, string name, Int32 imageIndex, Int32 v0, Int32 v1, Int32 v2, Int32 v3)
        {
            ClientIcon = null;
            ID = id;
            Name = name;
            ImageIndex = imageIndex;
            Var0 = v0;
            Var1 = v1;
            Var2 = v2;
            Var3 = v3;
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public BitmapSource ClientIcon { get; set; }

        public System.String ID { get; set; }

        public System.String Name { get; set; }

        public Int32 ImageIndex { get; set; }

        public Int32 Var0 { get; set; }

        public Int32 Var1 { get; set; }

        public Int32 Var2 { get; set; }

        public Int32 Var3 { get; set; }
        #endregion Properties
    }
}
