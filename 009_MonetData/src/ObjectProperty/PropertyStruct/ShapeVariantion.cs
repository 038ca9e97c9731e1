/*
 * Shape settings used by raster, vector and title elements: frame shape number, cutout,
 * keep-in-frame, outline thickness, flips, rotation and skew, all starting at zero or false.
 */
namespace MonetData.ObjectProperty.PropertyStruct
{
    public class ShapeVariantion
    {
        public int FrameShape { get; set; }

        public bool IsCutout { get; set; }

        public bool IsKeepInFrame { get; set; }

        public int OutlineThickness { get; set; }

        public bool IsVerticalFlipped { get; set; }

        public bool IsHorizontalFlipped { get; set; }

        public int RotateAngle { get; set; }

        public int SkewAngle { get; set; }
    }
}
