/*
 * CategoryItem is the abstract base for a category node in a browsable hierarchy. It lazily builds
 * and caches its child categories, its direct contents, the contents gathered from the whole
 * subtree, the text items, and keyword search results. Each build first claims a null field by
 * swapping in a shared empty placeholder with Interlocked.CompareExchange. Only that caller then
 * builds, and other readers see the empty placeholder until the finished collection is stored.
 * Setting Path or calling Reset nulls cached fields and raises PropertyChanged, so bound views
 * re-read the properties and trigger a rebuild. Subclasses supply the actual children and search
 * hits through the virtual Build...Override hooks.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows.Media;


namespace ContentBroswer.Core
{
    public abstract class CategoryItem:ContentItem
    {
        /// <summary>
        /// The completion callbacks below cast an IAsyncResult back to these delegate types to call
        /// EndInvoke.
        /// </summary>
        protected delegate void BuildAllContentsDelegate();
        protected delegate void InitCategoryChildrenDelegate();

        /// <summary>
        /// AllTextContents copies this collection as its starting point, so it must be set before
        /// that property is first read.
        /// </summary>
        protected ObservableCollection<BrowsableObjectTextItem> contentTextItems;
        protected ObservableCollection<BrowsableObjectTextItem> allTextContents;
        protected ObservableCollection<CategoryItem> categoryChildren;
        protected ObservableCollection<ContentItem> contentChildren;
        protected ObservableCollection<ContentItem> allContents;
        protected String _path;

        private String searchKeyword;
        private ObservableCollection<ContentItem> searchResult;

        public ObservableCollection<BrowsableObjectTextItem> ContentTextItems
        {
            get
            {
                return contentTextItems;
            }
        }
        
        public ObservableCollection<BrowsableObjectTextItem> AllTextContents
        {
            get
            {
                if(allTextContents == null)
                {
                    BuildAllTextContents();
                }
                 return this.allTextContents;
            }
        }

        public void BuildAllTextContents()
        {
            // Swapping the placeholder into a null field makes this caller the only builder;
            // concurrent readers get the empty placeholder meanwhile.
            if(Interlocked.CompareExchange(ref allTextContents, dummyTextContents, null) == null)
            {
                // This category's own text items come first, then each child's aggregated items in
                // child order.
                ObservableCollection<BrowsableObjectTextItem> temp = new ObservableCollection<BrowsableObjectTextItem>(contentTextItems);

                foreach (var category in CategoryChildren)
                {
                    foreach (var content in category.AllTextContents)
                    {
                        temp.Add(content);
                    }
                }

                Interlocked.Exchange(ref this.allTextContents, temp);
                RaisePropertyChanged("AllTextContents");
            }
        }


        /// <summary>
        /// Shared by all instances and never filled; it only marks a build in progress.
        /// </summary>
        private static ObservableCollection<BrowsableObjectTextItem> dummyTextContents = new ObservableCollection<BrowsableObjectTextItem>();


        public ObservableCollection<CategoryItem> CategoryChildren
        {
            get
            {
                // This runs on every read. After the first build the field is non-null, so the
                // CompareExchange fails and the call returns at once.
                BuildCategoryChildren();
                return this.categoryChildren;
            }
        }

        public ObservableCollection<ContentItem> ContentChildren
        {
            get
            {
                if (contentChildren == null)
                {
                    BuildContentChildren();
                }
                return this.contentChildren;
            }
        }

        public ObservableCollection<ContentItem> AllContents
        {
            get
            {
                if (allContents == null)
                {
                    BuildAllContents();
                }
                return this.allContents;
            }
        }

        /// <summary>
        /// Reset state of current category.
        /// </summary>
        public void Reset()
        {
            // Child categories and Path are kept, so only contents and search results are rebuilt
            // on the next read.
            contentChildren = null;
            allContents = null;
            searchKeyword = null;
            searchResult = null;

            RaisePropertyChanged("ContentChildren");
            RaisePropertyChanged("AllContents");
            RaisePropertyChanged("SearchKeyword");
            RaisePropertyChanged("SearchResult");
        }

        /// <summary>
        /// Path of the current object, this path is based on the underlying OS settings and not normalized. 
        /// With this setting, the contents inside this category will be reset.
        /// </summary>
        public String Path
        {
            get
            {
                return _path;
            }

            set
            {
                // contents and categories are only cleared when a different path is set
                if (_path != value)
                {
                    _path = value;
                    // AllTextContents is not cleared here and keeps the text items built for the
                    // previous path.
                    RaisePropertyChanged("Path");
                    //clear categories 
                    categoryChildren = null;
                    RaisePropertyChanged("CategoryChildren");

                    // clear all contents of this category
                    contentChildren = null;
                    RaisePropertyChanged("ContentChildren");
                    allContents = null;
                    RaisePropertyChanged("AllContents");
                    searchResult = null;
                    RaisePropertyChanged("SearchResult");
                }
            }
        }

        /// <summary>
        /// Search keyword is a keyword to filter contents inside this category.
        /// Setting a different keyword clears the current search result.
        /// </summary>
        public String SearchKeyword
        {
            get
            {
                return this.searchKeyword;
            }

            set
            {
                // Only a changed keyword discards the cache. Because of this, BuildSearchResult
                // can re-assign the same keyword to subcategories without losing their cached
                // results.
                if (searchKeyword != value)
                {
                    searchKeyword = value;
                    // SearchKeyword itself raises no change notification here, only SearchResult
                    // does.
                    searchResult = null;

                    RaisePropertyChanged("SearchResult");
                }
            }
        }

        /// <summary>
        /// SearchResult function use the SearchKeyword as a keywords to the inherited class, all content items in this 
        /// category are the searching targets, contents returned by this call are the ones that contain the keyword.
        /// </summary>
        public ObservableCollection<ContentItem> SearchResult
        {
            get
            {
                // A null or empty keyword skips the cache and the build entirely.
                if (String.IsNullOrEmpty(searchKeyword))
                {
                    return DefaultSearchResult;
                }

                if (searchResult == null)
                {
                    BuildSearchResult();
                }

                return searchResult;
            }
        }

        /// <summary>
        /// Subclasses can override this to change what an unfiltered search shows.
        /// </summary>
        public virtual ObservableCollection<ContentItem> DefaultSearchResult
        {
            get
            {
                //By default, the search result should be all the items in the category and its subcategories
                return this.AllContents;
            }
        }

        /// <summary>
        /// Shared placeholder marking a child-category build in progress.
        /// </summary>
        protected static ObservableCollection<CategoryItem> dummyCategories = new ObservableCollection<CategoryItem>();
        public void BuildCategoryChildren()
        {
            if(Interlocked.CompareExchange(ref categoryChildren, dummyCategories, null) == null)
            {
                ObservableCollection<CategoryItem> temp = BuildCategoryChildrenOverride();
                // When the hook returns null, the field keeps the empty placeholder.
                // CategoryChildren then reads as empty, and no rebuild happens until Path changes.
                if(temp != null)
                {
                    // A Path change during the build has cleared the field, so the old path's result is dropped.
                    if (Interlocked.CompareExchange(ref this.categoryChildren, temp, dummyCategories) == dummyCategories)
                        RaisePropertyChanged("CategoryChildren");
                }


            }   
        }
        /// <summary>
        /// One placeholder is shared by contentChildren, allContents and searchResult. Each store
        /// compares against it to see whether the field was cleared during the build.
        /// </summary>
        private static ObservableCollection<ContentItem> dummyContents = new ObservableCollection<ContentItem>();
        public void BuildContentChildren()
        {
            if (Interlocked.CompareExchange(ref contentChildren, dummyContents, null) == null)
            {
                ObservableCollection<ContentItem> temp = BuildContentChildrenOverride();
                if (temp != null)
                {
                    // A Path change during the build has cleared the field, so the old path's result is dropped.
                    if (Interlocked.CompareExchange(ref this.contentChildren, temp, dummyContents) == dummyContents)
                        RaisePropertyChanged("ContentChildren");
                }
            }   
        }

        public void BuildAllContents()
        {
            if (Interlocked.CompareExchange(ref allContents, dummyContents, null) == null)
            {
                // For example, 2 direct contents plus a subcategory whose AllContents holds 3
                // items give 5 entries, with the direct contents first.
                ObservableCollection<ContentItem> temp = new ObservableCollection<ContentItem>(ContentChildren);

                foreach (var category in CategoryChildren)
                {
                    // Recursion goes through each child's AllContents property, so every level of
                    // the tree builds and caches its own aggregate.
                    foreach (var content in category.AllContents)
                    {
                        temp.Add(content);
                    }
                }

                // A Path change during the build has cleared the field, so the old path's result is dropped.
                if (Interlocked.CompareExchange(ref this.allContents, temp, dummyContents) == dummyContents)
                    RaisePropertyChanged("AllContents");
            }
        }

        public void BuildSearchResult()
        {
            if (Interlocked.CompareExchange(ref searchResult, dummyContents, null) == null)
            {
                // The hook's collection is appended to and then stored as the result, so an
                // override must return a new, non-null collection each time.
                ObservableCollection<ContentItem> temp = BuildSearchResultOverride();

                foreach (var subCategory in CategoryChildren)
                {
                    // Passing the keyword down makes each subcategory build and cache its own
                    // filtered result, so the search reaches every level.
                    subCategory.SearchKeyword = searchKeyword;
                    foreach (var content in subCategory.SearchResult)
                    {
                        temp.Add(content);
                    }
                }

                
                // A Path change during the build has cleared the field, so the old path's result is dropped.
                if (Interlocked.CompareExchange(ref this.searchResult, temp, dummyContents) == dummyContents)
                    RaisePropertyChanged("SearchResult");
            }

        }

        /// <summary>
        /// The base versions return null, so a subclass must override these hooks for the category
        /// to have any children.
        /// </summary>
        public virtual ObservableCollection<CategoryItem> BuildCategoryChildrenOverride()
        {
            return null;
        }
        public virtual ObservableCollection<ContentItem> BuildContentChildrenOverride()
        {
            return null;
        }
        /// <summary>
        /// By default this category adds no hits of its own, and only subcategory results are
        /// collected.
        /// </summary>
        public virtual ObservableCollection<ContentItem> BuildSearchResultOverride()
        {
            return new ObservableCollection<ContentItem>();
        }

        /// <summary>
        /// The contents of this category whose name holds the keyword (all of them for an empty
        /// keyword); categories with a search index override it.
        /// </summary>
        public virtual System.Collections.Generic.List<ContentItem> GetSearchResult(string keyword)
        {
            System.Collections.Generic.List<ContentItem> results = new System.Collections.Generic.List<ContentItem>();
            foreach (ContentItem item in ContentChildren)
            {
                // The match is a case-insensitive substring search under the current culture. For
                // example, keyword "tree" matches "Oak Tree". Items with a null Name match only an
                // empty keyword.
                if (String.IsNullOrEmpty(keyword) || (item.Name != null && item.Name.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) >= 0))
                    results.Add(item);
            }
            return results;
        }


        protected void InitCategoryChildren_Async()
        {
            try
            {
                // Only runs once children exist. While the field holds the placeholder, the loop
                // sees an empty collection.
                if (this.categoryChildren != null)
                {
                    foreach (CategoryItem categoryChild in this.categoryChildren)
                    {
                            categoryChild.BuildCategoryChildren();
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        private void InitCategoryChildren_AsyncCompleted(System.IAsyncResult ar)
        {
            // The IAsyncResult is cast to the remoting AsyncResult to recover the delegate that
            // was started, and EndInvoke then completes that call.
            System.Runtime.Remoting.Messaging.AsyncResult result =
                        (System.Runtime.Remoting.Messaging.AsyncResult)ar;

            InitCategoryChildrenDelegate dlgt =
                (InitCategoryChildrenDelegate)result.AsyncDelegate;

            dlgt.EndInvoke(ar);
        }

        protected void BuildAllContents_Async()
        {
            try
            {
                if (this.categoryChildren != null)
                {
                    // Pre-builds each child's aggregated contents so that later reads of
                    // AllContents on those children hit the cache.
                    foreach (CategoryItem categoryChild in this.categoryChildren)
                    {
                        categoryChild.BuildAllContents();
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        private void BuildAllContents_AsyncCompleted(System.IAsyncResult ar)
        {
            System.Runtime.Remoting.Messaging.AsyncResult result =
                        (System.Runtime.Remoting.Messaging.AsyncResult)ar;

            BuildAllContentsDelegate dlgt =
                (BuildAllContentsDelegate)result.AsyncDelegate;

            dlgt.EndInvoke(ar);
        }

        /// <summary>
        /// Loads the image at the given path.  It returns the fallback icon if the image couldn't be loaded for any reason.
        /// </summary>
        /// <param name="catePath"></param>
        /// <param name="fallbackIcon"></param>
        /// <returns></returns>
        protected ImageSource LoadIcon(String catePath, ImageSource fallbackIcon)
        {
            String iconImagePath = null;
            // For a directory such as C:\a\Trees, the icon looked for is C:\a\Trees\Trees.png.
            if (Directory.Exists(catePath))
            {
                DirectoryInfo di = new DirectoryInfo(catePath);
                iconImagePath = catePath + "\\" + di.Name + ".png";
            }
            else if (File.Exists(catePath))
            {
                // For a file such as C:\a\oak.fbx, the extension is replaced to give C:\a\oak.png.
                // A name with no extension just gets .png appended.
                FileInfo fi = new FileInfo(catePath);
                String fileExtension = fi.Extension;
                iconImagePath = fi.FullName;
                if (!String.IsNullOrEmpty(fileExtension))
                    iconImagePath = iconImagePath.Substring(0, iconImagePath.Length - fileExtension.Length);
                iconImagePath = iconImagePath + ".png";
            }

            bool iconImageLoaded = false;
            System.Windows.Media.Imaging.BitmapImage iconImage = null;
            // A path that is neither a directory nor a file, or a missing .png, leads straight to
            // the fallback icon.
            if (iconImagePath != null && File.Exists(iconImagePath))
            {
                try
                {
                    iconImage = new System.Windows.Media.Imaging.BitmapImage();
                    iconImage.BeginInit();
                    iconImage.UriSource = new Uri(iconImagePath, UriKind.Absolute);
                    iconImage.EndInit();
                    iconImageLoaded = true;
                }
                catch { }
            }

            if (iconImageLoaded)
            {
                return iconImage;
            }

            return fallbackIcon;
        }
    }
}
