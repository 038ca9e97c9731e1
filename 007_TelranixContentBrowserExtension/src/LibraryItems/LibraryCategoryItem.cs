/*
 * Category that builds LibraryCategoryItem children for subcategories and LibraryImageItem
 * children for content.
 */
using ContentBroswer.Core;

namespace Telranix.ContentBrowser.Extension.LibraryItems
{
    public class LibraryCategoryItem : DiskCategoryItem
    {
        protected override DiskCategoryItem CreateCategoryInstance()
        {
            return new LibraryCategoryItem();
        }

        protected override DiskContentItem CreateContentInstance()
        {
            return new LibraryImageItem();
        }
    }
}
