/*
 * Pairs an identifier and display name with a Windows DEVMODE orientation value, whose portrait
 * and landscape codes are the two constants; the constructor sets all three members.
 */
using System;

namespace MonetData.Struct
{
    public class PrintOrientationDesc
    {
        public const Int16 DMORIENT_PORTRAIT = 1;

        public const Int16 DMORIENT_LANDSCAPE = 2;

        #region Constructor/Finalizer

        //构造/析构
        public PrintOrientationDesc(Int32 id, Int16 orientation, String name)
        {
            IdentifyID = id;
            Orientation = orientation;
            Name = name;
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public Int32 IdentifyID { get; set; }

        public Int16 Orientation { get; set; }

        public String Name { get; set; }
        #endregion Properties
    }
}
