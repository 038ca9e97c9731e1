/*
 * Describes a predefined calendar style with a thumbnail bitmap, display name, ID, file name and
 * file format ID.
 */
using System.Windows.Media.Imaging;

namespace MonetData.Struct
{
    public class PredefinedCalendarStyle
    {
        public BitmapSource Thumbnail { get; set; }

        public string DisplayName { get; set; }

        public string ID { get; set; }

        public string FileName { get; set; }

        public string FileFormatID { get; set; }
    }
}
