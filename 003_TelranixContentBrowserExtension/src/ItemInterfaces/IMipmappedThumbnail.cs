namespace Telranix.ContentBrowser.Extension.ItemInterfaces
{
    /// <summary>
    /// Thumbnail item that can provide several sizes, chosen by an index.
    /// </summary>
    public interface IMipmappedThumbnail : IThumbnailItem
    {
        /// <summary>
        /// Gets or sets the index of the thumbnail size.
        /// </summary>
        /// <value>
        /// The index of the thumbnail size.
        /// </value>
        int ThumbnailSizeIndex { get; set; }
    }
}
