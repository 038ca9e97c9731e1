/*
 * Maps the local file system onto the content browser tree. A category with an empty path lists
 * the logical drives as child categories, and any other category lists its subdirectories. Files
 * matching the pipe-separated wildcard list in FileTypes become DiskImageItem content children.
 * Search keeps the content children that have a keyword containing the search text. Exceptions are
 * caught and discarded, so callers get whatever was added before the failure, possibly an empty
 * collection.
 */
using System;
using ContentBroswer.Core;
using System.Collections.ObjectModel;
using System.IO;
using System.ComponentModel;
using System.Windows;

namespace Telranix.ContentBrowser.Extension.DiskItems
{
    public class DiskCategoryItem : CategoryItem
    {
        /// <summary>
        /// Pipe-separated wildcard patterns such as "*.png|*.jpg"; null or empty means every file.
        /// </summary>
        private string fileTypes;
        public override ObservableCollection<CategoryItem> BuildCategoryChildrenOverride()
        {
            ObservableCollection<CategoryItem> result = new ObservableCollection<CategoryItem>();
            try
            {
                // In design mode an empty path falls through to Directory.Exists, which is false
                // for an empty path, so the designer gets no children and no drive scan.
                if (String.IsNullOrEmpty(this.Path) && !DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                {
                    //if path is empty , get list disk
                    var drives = Directory.GetLogicalDrives();
                    foreach(var path in drives)
                    {
                        var subCat = new DiskCategoryItem();
                        subCat.Parent = this;
                        subCat.Path = path;
                        // Strips backslashes for display, so "C:\" is shown as "C:".
                        subCat.Name = path.Trim(new char[] { '\\' });
                        // Each child category inherits this filter, so the whole subtree uses the
                        // same patterns.
                        subCat.FileTypes = this.FileTypes;
                        result.Add(subCat);
                    }
                    
                }
                else if(Directory.Exists(this.Path))
                {
                    var info = new DirectoryInfo(this.Path);
                    foreach(var dirInfo in info.GetDirectories())
                    {
                        var subCat = new DiskCategoryItem();
                        subCat.Parent = this;
                        subCat.Path = dirInfo.FullName;
                        subCat.Name = dirInfo.Name;
                        subCat.FileTypes = this.FileTypes;
                        result.Add(subCat);
                    }
                }
            }
            catch (Exception)
            {
 
            }
            return result;
        }

        public override ObservableCollection<ContentItem> BuildContentChildrenOverride()
        {
            ObservableCollection<ContentItem> result = new ObservableCollection<ContentItem>();
            try
            {
                if (Directory.Exists(this.Path))
                {
                    DirectoryInfo info = new DirectoryInfo(Path);

                    foreach (string fileType in GetAllFileType())
                    {
                        // Each pattern is queried separately, so results are grouped by pattern,
                        // and a file matching two patterns (for example "*.png|*.p*") is added
                        // twice.
                        foreach (var fileInfo in info.GetFiles(fileType, SearchOption.TopDirectoryOnly))
                        {
                            DiskImageItem imgItem = new DiskImageItem();
                            imgItem.Parent = this;
                            imgItem.DiskPath = fileInfo.FullName;
                            imgItem.Name = fileInfo.Name;
                            result.Add(imgItem);
                        }
                    }

                    // The cache is only assigned when the directory exists.
                    contentChildren = result;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }


        public override ObservableCollection<ContentItem> BuildSearchResultOverride()
        {
            ObservableCollection<ContentItem> result = new ObservableCollection<ContentItem>();
            // Only the search text is lowercased, and Contains is case-sensitive, so it matches
            // keywords as they are stored.
            string searchKey = this.SearchKeyword.ToLower();
            // The foreach casts each child to DiskImageItem, so any other content type throws
            // InvalidCastException.
            foreach (DiskImageItem item in this.ContentChildren)
            {
                foreach (var key in item.Keywords)
                {
                    if (key.Contains(searchKey))
                    {
                        result.Add(item);
                        // Stops at the first matching keyword so each item is added at most once.
                        break;
                    }
                }
            }

            return result;
        }

        public override ObservableCollection<ContentItem> DefaultSearchResult
        {
            get
            {
                return this.ContentChildren;
            }
        }

        public string FileTypes
        {
            get { return fileTypes; }
            set
            {
                if (fileTypes != value)
                {
                    fileTypes = value;
                    // Clears both cached collections so they no longer hold files listed under the
                    // old filter.
                    this.contentChildren = null;
                    this.allContents = null;
                }
            }
        }

        protected string[] GetAllFileType()
        {
            if (String.IsNullOrEmpty(fileTypes))
            {
                return new string[] { "*.*" };
            }
            // For example, "*.png|*.jpg" yields the two patterns "*.png" and "*.jpg".
            return fileTypes.Split(new char[] { '|' });
        }

    }
}
