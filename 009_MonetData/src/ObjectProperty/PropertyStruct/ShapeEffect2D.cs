/*
 * Holds only the identifier string of a chosen 2D shape effect.
 */
namespace MonetData.ObjectProperty.PropertyStruct
{
    public class ShapeEffect2D
    {
        public string ShapeEffectID2D { get; set; }
    }
}
