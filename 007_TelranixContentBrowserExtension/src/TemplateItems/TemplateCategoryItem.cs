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
		
        protected override string FormatCategoryName(string orginalName)
        {
            // A name whose first pair repeats loses it, e.g. "0101 Cards" becomes "01 Cards".
            if (orginalName.Length >= 4 && orginalName[0] == orginalName[2] && orginalName[1] == orginalName[3])
            {
                return orginalName.Remove(0, 2);
            }

            return orginalName;
        }
		
        #endregion
    }
}
