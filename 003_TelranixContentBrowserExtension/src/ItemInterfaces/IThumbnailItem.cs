using System.Windows.Media;

namespace Telranix.ContentBrowser.Extension.ItemInterfaces
{
    /// <summary>
    /// Item that shows an image preview, which may be null while it is loading.
    /// </summary>
    public interface IThumbnailItem
    {
        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <value>
        /// The thumbnail.
        /// </value>
        ImageSource Thumbnail
        {
            get;
        }
    }
}
