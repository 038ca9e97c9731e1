namespace ESDImageProcessor
{
    /// <summary>
    /// One entry of a library's image table: the image's id, its name and where its 64, 128 and
    /// 196 thumbnails and its image data start in the file (0 where nothing is embedded).
    /// </summary>
    public class ImageTableInfo
    {
        public uint imageID;
        public string orgImageName;
        public uint offset64;
        public uint offset128;
        public uint offsetImage;
        public uint offset196;
    }

    /// <summary>
    /// One entry of a thumbnail collection file: the image index and where its thumbnail lies.
    /// </summary>
    public class ThumbnailInfo
    {
        public ushort index;
        public uint startPos;
        public uint thumbLength;
    }

    /// <summary>
    /// How an image's data is stored in a library: as it is, or zlib-compressed.
    /// </summary>
    public enum ImageMode
    {
        ORG = 0,
        ZLIB = 1
    }
}
