/*
 * Bundles one raster effect identifier with integer adjustments such as brightness, contrast, hue
 * and posterize; each integer starts at 0 and none is range-checked here.
 */
namespace MonetData.ObjectProperty.PropertyStruct
{
    public class RasterEffect
    {
        public string RasterEffectID { get; set; }

        public int Brightness { get; set; }

        public int Contrast { get; set; }

        public int HistoContrast { get; set; }

        public int Hue { get; set; }

        public int Saturation { get; set; }

        public int Gamma { get; set; }

        public int Solarize { get; set; }

        public int Posterize { get; set; }

        public int Mosaic { get; set; }

        public int LowIntensity { get; set; }

        public int HighIntensity { get; set; }

        public int StretchIntensity { get; set; }
    }
}
