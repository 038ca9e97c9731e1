/*
 * Pairs an integer thickness value with a display name; the constructor takes the value first and
 * the name second.
 */
using System;

namespace MonetData.Struct
{
    public class ShapeOutlineThicknessDesc
    {
        #region Constructor/Finalizer

        //构造/析构
        public ShapeOutlineThicknessDesc(Int32 var, string name)
        {
            value = var;
            Name = name;
        }

        #endregion Constructor/Finalizer

        #region Properties

        //属性
        public Int32 value { get; set; }

        public string Name { get; set; }
        #endregion Properties
    }
}
