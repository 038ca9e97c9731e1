/*
 * Library image item whose thumbnails start at size index 2 instead of the base default 0.
 */
using Telranix.ContentBrowser.Extension.ItemInterfaces;
using ContentBroswer.Core;

namespace Telranix.ContentBrowser.Extension.LibraryItems
{
    public class LibraryImageItem : DiskContentItem
    {
        protected override int GetDefaultThumbnailSizeIndex()
        {
            return 2;
        }
        public LibraryImageItem()
        {
        }
    }
}
