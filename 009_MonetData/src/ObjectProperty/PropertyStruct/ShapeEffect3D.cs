/*
 * Holds a 3D shape effect identifier and four integer parameters, Var0 to Var3.
 */
namespace MonetData.ObjectProperty.PropertyStruct
{
    public class ShapeEffect3D
    {
        public string ShapeEffectID3D { get; set; }

        public int Var0 { get; set; }

        public int Var1 { get; set; }

        public int Var2 { get; set; }

        public int Var3 { get; set; }
    }
}
