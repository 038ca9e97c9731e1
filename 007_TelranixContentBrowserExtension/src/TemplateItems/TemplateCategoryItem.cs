/*
 * Specializes the category tree for templates: it creates TemplateCategoryItem and
 * TemplateImageItem nodes, treats search ids as 1-based, and shortens names whose first two
 * characters repeat.
 */
using System.Collections.Generic;

namespace Telranix.ContentBrowser.Extension.TemplateItems
{
    public class TemplateCategoryItem : DiskCategoryItem
    {
        protected override DiskCategoryItem CreateCategoryInstance()
        {
            return new TemplateCategoryItem();
        }

        protected override DiskContentItem CreateContentInstance()
        {
            return new TemplateImageItem();
        }

        protected override int GetSearchIndexBase()
        {
            return 1;
        }

        #region TemplateCategoryItem的相关扩展代码
		
        protected override string FormatCategoryName(string originalName)
        {
            // A name whose first pair repeats loses it, e.g. "0101 Cards" becomes "01 Cards".
            if (originalName.Length >= 4 && originalName[0] == originalName[2] && originalName[1] == originalName[3])
            {
                return originalName.Remove(0, 2);
            }

            return originalName;
        }
		
        #endregion
    }
}
