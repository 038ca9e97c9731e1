/*
 * Acts as one node in a template browser tree. It builds child categories from logical drives,
 * folders, .lax files or an XML layout catalog, builds the layout items inside a node, and answers
 * keyword searches from binary search indexes. A PropertyChanged notice for Path runs
 * LoadIndexData, which reads IsESDVersion and basepath at that moment, so those must already be
 * set when Path is assigned. In ESD catalog mode, static fields shared by every instance hold the
 * catalog path, its parsed document, index blobs keyed by relative path and per-card-pack blobs,
 * each filled once under a lock. BuildContentChildrenOverride records where card-pack layouts land
 * in the content list, and GetLayoutsBySearch maps card-pack hits back through that record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ContentBroswer.Core;
using System.Xml;
using System.Collections.ObjectModel;
using System.IO;
using Welridex.SearchEngine;
using System.Xml.XPath;
using System.ComponentModel;
using AexReader;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using System.Globalization;
using ESDImageProcessor;

namespace Telranix.ContentBrowser.Extension.TemplateItems
{
    public class TemplateCategoryItem : CategoryItem, IKeywordAnalyst
    {
        /// <summary>
        /// Catalog XML path shared by every instance. Whichever build method finds it empty sets
        /// it, and every later item reuses it, so one process reads a single catalog.
        /// </summary>
        static string originalPath = string.Empty;
        /// <summary>
        /// Set together with originalPath. While it is empty, LoadIndexData loads a per-file
        /// "_index.dat" beside a .lax file instead of using the shared index blobs.
        /// </summary>
        static string originalIndexPath = string.Empty;
        /// <summary>
        /// Maps a lowercased path relative to basepath, such as "birthday\fun.lax", to its raw
        /// index blob. It is filled once and published as a whole.
        /// </summary>
        static Dictionary<string, byte[]> searchIndexDict = new Dictionary<string, byte[]>();
        /// <summary>
        /// Guards the one-time parse of xDoc.
        /// </summary>
        static object loadXmlobj = new object();
        /// <summary>
        /// Catalog parsed once from originalPath and queried by XPath from every instance.
        /// </summary>
        static XmlDocument xDoc = null;
        /// <summary>
        /// Keys are card-pack folder names relative to the card-pack root, such as "Pack1". Values
        /// are that pack's map from relative path to index blob.
        /// </summary>
        static Dictionary<string, Dictionary<string, byte[]>> cardPackSearchIndexDictList = new Dictionary<string, Dictionary<string, byte[]>>();
        /// <summary>
        /// Starts true so the first catalog-mode index load scans for card packs. It is cleared
        /// when no root folder or no index file is found, which stops any further scan.
        /// </summary>
        static bool isHaveCardPacks = true;
        static bool isFinishLoadCP = false;
        static object loadCardPacks = new object();
        /// <summary>
        /// Per item, maps CardPackID to a table from each layout's catalog index to that layout's
        /// position in the content list built by this item.
        /// </summary>
        Dictionary<string, Dictionary<int, int>> cardPackIndexTable = new Dictionary<string, Dictionary<int, int>>();

        public delegate bool CanAddToParentCategoryDelegate(string path);
        /// <summary>
        /// Only the delegate on the topmost ancestor is consulted. A null delegate admits every
        /// path.
        /// </summary>
        public CanAddToParentCategoryDelegate CanAddToParentCategory;

        /// <summary>
        /// In non-ESD folder mode, a subfolder with exactly this name is not shown. Its own
        /// children are lifted into the parent instead.
        /// </summary>
        public static readonly string BlankFolderName = "00Blanks";
        /// <summary>
        /// Index for this item's own layouts. Callers lock on it around Load and Query.
        /// </summary>
        protected se_SearchIndex<se_SearchItemIntId> m_SearchIndex = new se_SearchIndex<se_SearchItemIntId>();

        /// <summary>
        /// Keyed by card-pack folder name. Each entry is an index built from that pack's blob for
        /// this item's path.
        /// </summary>
        protected Dictionary<string, se_SearchIndex<se_SearchItemIntId>> m_cpsearchIndexList = new Dictionary<string, se_SearchIndex<se_SearchItemIntId>>();

        public TemplateCategoryItem()
            : base()
        {
            // Subscribing in the constructor means every later Path change reloads index data for
            // the item.
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Shared fallback passed to LoadIcon for every child folder, file and catalog node.
        /// </summary>
        public static ImageSource FallbackIcon { get; set; }

        public ImageSource Icon { get; set; }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Path")
            {
                LoadIndexData();
            }
        }

        /// <summary>
        /// When true, child names keep their first two characters even if HasTwoCharPrefix is set.
        /// </summary>
        public bool IsTopRoot { get; set; }

        /// <summary>
        /// Shared by all items. When set, non-top items drop two leading characters from each child
        /// name, so "01Birthday" shows as "Birthday".
        /// </summary>
        public static bool HasTwoCharPrefix { get; set; }

        /// <summary>
        /// Root folder of the catalog. It is stripped from Path to form index keys and is joined
        /// with the catalog file names to form originalPath and originalIndexPath.
        /// </summary>
        public string basepath { get; set; }

        public bool IsESDVersion { get; set; }

        private void LoadIndexFileToMemory(Dictionary<string, byte[]> searchIndexDict)
        {
            LoadIndexFileToMemory(originalIndexPath, searchIndexDict);
        }

        /// <summary>
        /// Each record holds an Int32 total byte count, an Int32 header length, a UTF-8 path
        /// header, and then the index bytes. The index length is the total minus the header length.
        /// </summary>
        private void LoadIndexFileToMemory(string fileName, Dictionary<string, byte[]> searchIndexDict)
        {
            FileStream fs = null;
            BinaryReader br = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                br = new BinaryReader(fs);

                // The stream length is cast to int, so the loop expects the file to fit in that
                // range.
                int nFileLength = (int)fs.Length;
                int nCursor = 0;
                while (nCursor < nFileLength)
                {
                    int nByteCount = br.ReadInt32();
                    int nFirstPartLength = br.ReadInt32();

                    // For a 10-byte path and a 30-byte index, nByteCount is 40, nFirstPartLength
                    // is 10 and the index part is 30.
                    int nSecondPartLength = nByteCount - nFirstPartLength;
                    byte[] header = new byte[nFirstPartLength];
                    byte[] searchIndex = new byte[nSecondPartLength];
                    br.Read(header, 0, nFirstPartLength);
                    br.Read(searchIndex, 0, nSecondPartLength);
                    string strPath = Encoding.UTF8.GetString(header, 0, nFirstPartLength);
                    // A repeated path keeps its first record, and the read goes on.
                    if (!searchIndexDict.ContainsKey(strPath))
                        searchIndexDict.Add(strPath, searchIndex);

                    // Adds 8 for the two Int32 length fields, so the 40-byte record above advances
                    // the cursor by 48.
                    nCursor += nByteCount + 8;
                }
            }
            catch (System.Exception)
            {
                
            }
            finally
            {
                // Reading stops at the first error, such as a missing or truncated file. Records
                // added before the error stay in the map.
                if (br != null)
                {
                    br.Close();
                }

                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        protected void LoadIndexData()
        {
            // ESD items use catalog indexes. Other items, and ESD items before originalIndexPath
            // is known, read an index file beside a .lax file.
            if (IsESDVersion)
            {
                if (string.IsNullOrEmpty(originalIndexPath))
                {
                    string szPath = Path;
                    if (!System.IO.File.Exists(szPath))
                        return;

                    szPath = szPath.ToLower();
                    FileInfo fileInfo = new FileInfo(szPath);
                    string extension = fileInfo.Extension.ToLower();

                    // Search in the lax file if user is navigating through files
                    if (extension.CompareTo(".lax") == 0)
                    {
                        string fileName = fileInfo.Name;
                        fileName = fileName.Remove(fileName.Length - ".lax".Length);
                        // For "C:\X\Cards.lax" this gives "c:\x\cards_index.dat", because the path
                        // was lowercased above.
                        szPath = fileInfo.Directory + "\\" + fileName + "_index.dat";

                        if (System.IO.File.Exists(szPath))
                        {
                            // Locked so a search cannot query the index while it is being loaded.
                            lock (m_SearchIndex)
                            {
                                m_SearchIndex.Load(szPath);
                            }

                        }
                    }
                }
                else
                {
                    // For basepath "C:\L\" and Path "C:\L\Birthday\Fun", szPath becomes
                    // "c:\l\birthday\fun.lax" and sub becomes "birthday\fun.lax".
                    string szPath = Path.ToLower();
                    string fileExtension = System.IO.Path.GetExtension(szPath);
                    if (String.IsNullOrEmpty(fileExtension))
                        szPath += ".lax";


                    // Replace removes every occurrence of the lowercased basepath, and TrimStart
                    // drops any leading backslashes, so keys never start with one.
                    string sub = szPath.Replace(basepath.ToLower(), "").TrimStart(new char[] { '\\' });

                    // Checked again inside the lock, so only one thread loads the file. The others
                    // then see the finished map.
                    if (searchIndexDict.Count == 0)
                    {
                        lock (searchIndexDict)
                        {
                            if (searchIndexDict.Count == 0)
                            {
                                // Filled aside and published whole, so no reader sees it mid-fill.
                                Dictionary<string, byte[]> loaded = new Dictionary<string, byte[]>();
                                LoadIndexFileToMemory(loaded);
                                searchIndexDict = loaded;
                            }
                        }
                    }

                    // Runs at most one successful scan. A scan that found nothing clears
                    // isHaveCardPacks, so the block is skipped afterwards.
                    if (isHaveCardPacks && !isFinishLoadCP)
                    {
                        lock (loadCardPacks)
                        {
                            if (isHaveCardPacks && !isFinishLoadCP)
                            {
                                // "D:\Data\Layouts\Layouts_index.dat" becomes "D:\Data\Layouts"
                                // and then "D:\Data\Layouts - CardPacks". The replacements are
                                // case-sensitive and apply to every occurrence.
                                string cardpackRootpath = originalIndexPath.Replace("\\Layouts_index.dat", "");
                                cardpackRootpath = cardpackRootpath.Replace("Layouts", "Layouts - CardPacks");
                                if (Directory.Exists(cardpackRootpath))
                                {
                                    // Every nested pack folder holding a Layouts_index.dat becomes
                                    // one card pack.
                                    string[] cpindexfiles = Directory.GetFiles(cardpackRootpath, "Layouts_index.dat", SearchOption.AllDirectories);
                                    if (cpindexfiles.Length > 0)
                                    {
                                        isHaveCardPacks = true;
                                        foreach (string cpindexfile in cpindexfiles)
                                        {
                                            // "D:\Data\Layouts -
                                            // CardPacks\Pack1\Layouts_index.dat" gives the pack
                                            // name "Pack1".
                                            string cpname = cpindexfile.Replace(cardpackRootpath + "\\", "");
                                            cpname = cpname.Replace("\\Layouts_index.dat", "");
                                            var searchdict = new Dictionary<string, byte[]>();
                                            LoadIndexFileToMemory(cpindexfile, searchdict);
                                            cardPackSearchIndexDictList.Add(cpname, searchdict);
                                        }
                                        isFinishLoadCP = true;
                                    }
                                    else
                                    {
                                        isHaveCardPacks = false;
                                    }
                                }
                                else
                                {
                                    isHaveCardPacks = false;
                                }

                            }
                        }
                    }
                    // The item's own index is filled only when the shared map has an entry for its
                    // exact relative path.
                    if (searchIndexDict.ContainsKey(sub))
                    {
                        m_SearchIndex.LoadBinary(searchIndexDict[sub]);
                    }

                    // Each pack holding this path gets its own index, so search results stay tied
                    // to their pack name.
                    foreach (KeyValuePair<string, Dictionary<string, byte[]>> searchdict in cardPackSearchIndexDictList)
                    {
                        if (searchdict.Value.ContainsKey(sub))
                        {
                            var searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                            searchIndex.LoadBinary(searchdict.Value[sub]);
                            m_cpsearchIndexList.Add(searchdict.Key, searchIndex);
                        }
                    }

                }
            }
            else
            {
                string szPath = Path;
                if (!System.IO.File.Exists(szPath))
                    return;

                szPath = szPath.ToLower();
                FileInfo fileInfo = new FileInfo(szPath);
                string extension = fileInfo.Extension.ToLower();

                // Search in the lax file if user is navigating through files
                if (extension.CompareTo(".lax") == 0)
                {
                    string fileName = fileInfo.Name;
                    fileName = fileName.Remove(fileName.Length - ".lax".Length);
                    szPath = fileInfo.Directory + "\\" + fileName + "_index.dat";

                    if (System.IO.File.Exists(szPath))
                    {
                        lock (m_SearchIndex)
                        {
                            m_SearchIndex.Load(szPath);
                        }
                        
                    }
                }
            }
        }

        /// <summary>
        /// Queries the item's own index and each card-pack index. The result holds existing items
        /// from ContentChildren, not new ones.
        /// </summary>
        protected ObservableCollection<ContentItem> GetLayoutsBySearch(string strSearch)
        {
            se_SearchResult<se_SearchItemIntId> results = null;
            lock (m_SearchIndex)
            {
                results = m_SearchIndex.QueryItemsBySearchExpression(strSearch);
            }

            ObservableCollection<ContentItem> children = new ObservableCollection<ContentItem>();
            // a blank expression gives no result from any index
            if (results == null) return children;

            foreach(se_SearchItemIntId id in results)
            {
                try
                {
                    // Search ids are 1-based, so id 1 selects the first content item.
                    children.Add(ContentChildren[id.Id - 1]);
                }
                catch (ArgumentOutOfRangeException) //Avoid invalid index crash
                {
                    // Out-of-range ids are reported and skipped, and the loop continues with the
                    // next hit.
                    Welridex.CSReportError.ReportError(string.Format("Invalid Template Item Index [{0}] in [{2}], Count: [{1}]", id.Id - 1, ContentChildren.Count, Path));
                }
            }

            foreach(KeyValuePair<string, se_SearchIndex<se_SearchItemIntId>> searchIndex in m_cpsearchIndexList)
            {
                results = null; 
                lock (searchIndex.Value)
                {
                    results = searchIndex.Value.QueryItemsBySearchExpression(strSearch);
                }
                foreach(se_SearchItemIntId id in results)
                {
                    try
                    {
                        // Id 5 becomes key 4, which must equal a layout's catalog "index"
                        // attribute. The table then gives that layout's list position. This relies
                        // on the pack folder name matching the catalog's CardPackID.
                        children.Add(ContentChildren[cardPackIndexTable[searchIndex.Key][id.Id - 1]]);
                    }
                    catch (ArgumentOutOfRangeException) //Avoid invalid index crash
                    {
                        Welridex.CSReportError.ReportError(string.Format("Invalid Template Item Index [{0}] in [{2}], Count: [{1}]", id.Id - 1, ContentChildren.Count, Path));
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Returns only the matches of this item's own indexes; it does not descend into child
        /// categories.
        /// </summary>
        private ObservableCollection<ContentItem> BuildSearchResultRecursively(string searchPhrase)
        {
            ObservableCollection<ContentItem> children = GetLayoutsBySearch(searchPhrase);

            return children;
        }

        /// <summary>
        /// Walks Parent links to the topmost item and asks its CanAddToParentCategory delegate. It
        /// admits the path when that item is not a TemplateCategoryItem or has no delegate.
        /// </summary>
        bool IsValidForFilter(string path)
        {
            CategoryItem rootItem = this;

            while (rootItem.Parent != null)
                rootItem = rootItem.Parent;

            TemplateCategoryItem templateRootItem = rootItem as TemplateCategoryItem;

            return (templateRootItem == null || templateRootItem.CanAddToParentCategory == null || templateRootItem.CanAddToParentCategory(path));
        }

        /// <summary>
        /// Builds child categories in one of three ways: from logical drives when Path is empty,
        /// from folders and .lax files, or from catalog nodes. The result is sorted by Name.
        /// </summary>
        public override System.Collections.ObjectModel.ObservableCollection<CategoryItem> BuildCategoryChildrenOverride()
        {
            ObservableCollection<CategoryItem> children = new ObservableCollection<CategoryItem>();
            try
            {
                if (IsESDVersion)
                {
                    // Design-mode checking keeps the designer from listing real drives.
                    if (String.IsNullOrEmpty(Path) && !DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    {
                        string[] drives = Directory.GetLogicalDrives();

                        foreach (string driveName in drives)
                        {
                            TemplateCategoryItem categoryItem = new TemplateCategoryItem();
                            categoryItem.Parent = this;
                            categoryItem.Path = driveName;
                            categoryItem.IsESDVersion = true;
                            categoryItem.Name = driveName;
                            children.Add(categoryItem);
                        }
                    }

                    else if (System.IO.Directory.Exists(Path) || string.IsNullOrEmpty(originalPath) || System.IO.File.Exists(originalPath))
                    {
                        if (string.IsNullOrEmpty(originalPath))
                        {
                            string userxmlfile = ESDImageProcessor.ESDImgProcessor.userFolder + "Layouts\\en-us\\Layoutsall.xml";
                            // The full catalog is Layoutsall.xml. Paths under the blanks folder
                            // use Layouts.xml instead. The Contains check is case-sensitive on
                            // Path as given.
                            if (!Path.Contains(@"layouts - blanks\en-us"))
                            {
                                originalPath = basepath.TrimEnd(new char[] { '\\' }) + "\\Layoutsall.xml";
                            }
                            else
                            {
                                originalPath = basepath.TrimEnd(new char[] { '\\' }) + "\\Layouts.xml";
                            }

                            originalIndexPath = basepath.TrimEnd(new char[] { '\\' }) + "\\Layouts_index.dat";
                        }


                        // Falls back to listing folders and .lax files when the catalog file is
                        // missing or the path is under the blanks folder.
                        if (!(System.IO.File.Exists(originalPath)) || Path.Contains(@"layouts - blanks\en-us"))
                        {
                            DirectoryInfo rootInfo = new DirectoryInfo(Path);

                            // Add Categories                    
                            foreach (DirectoryInfo subDir in rootInfo.GetDirectories())
                            {
                                if (IsValidForFilter(subDir.FullName))
                                {
                                    TemplateCategoryItem item = new TemplateCategoryItem();
                                    item.Parent = this;
                                    item.Path = subDir.FullName;
                                    item.IsESDVersion = IsESDVersion;
                                    item.Icon = LoadIcon(subDir.FullName, FallbackIcon);

                                    if (HasTwoCharPrefix)
                                    {
                                        // With the prefix flag set on a non-top item, "01Birthday"
                                        // becomes "Birthday". A name shorter than two characters
                                        // throws, which ends the whole build.
                                        item.Name = IsTopRoot ? subDir.Name : subDir.Name.Remove(0, 2);
                                    }
                                    else
                                    {
                                        item.Name = subDir.Name;
                                    }
                                    // Marks folder children as root-level; .lax file children are
                                    // not marked.
                                    item.IsRootLevel = true;

                                    children.Add(item);
                                }
                            }

                            // Add Files
                            foreach (FileInfo fileInfo in rootInfo.GetFiles("*.lax", SearchOption.TopDirectoryOnly))
                            {
                                if (IsValidForFilter(fileInfo.FullName))
                                {
                                    TemplateCategoryItem item = new TemplateCategoryItem();
                                    item.Parent = this;
                                    item.Path = fileInfo.FullName;
                                    item.IsESDVersion = true;
                                    item.Icon = LoadIcon(fileInfo.FullName, FallbackIcon);
                                    // Cuts from the last dot, so "Cards.v2.lax" becomes
                                    // "Cards.v2".
                                    String name = fileInfo.Name.Remove(fileInfo.Name.LastIndexOf('.'));
                                    if (HasTwoCharPrefix)
                                    {
                                        item.Name = IsTopRoot ? name : name.Remove(0, 2);
                                    }
                                    else
                                    {
                                        item.Name = name;
                                    }

                                    children.Add(item);
                                }
                            }
                        }
                        else
                        {
                            String xpathquery = "layouts/layout1";
                            // Checked again inside the lock. The document is assigned only after a
                            // full load, so a failed parse leaves xDoc null and a later call tries
                            // again.
                            if (xDoc == null)
                            {
                                lock (loadXmlobj)
                                {
                                    if (xDoc == null)
                                    {
                                        // Published only once loaded, so other threads never see
                                        // an empty document and a failed load is tried again.
                                        XmlDocument doc = new XmlDocument();
                                        using (XmlTextReader xmlReader = new XmlTextReader(originalPath))
                                        {
                                            xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                                            doc.Load(xmlReader);
                                        }
                                        xDoc = doc;
                                    }
                                }
                            }

                            string thisFolder = Path.TrimEnd(new char[] { '\\' }).ToLower();
                            string catalogFolder = originalPath.Replace("Layoutsall.xml", "").TrimEnd(new char[] { '\\' }).ToLower();
                            // At the catalog folder itself the query stays "layouts/layout1" and
                            // returns the top-level categories.
                            if (thisFolder != catalogFolder)
                            {
                                // For catalog folder "c:\l\" and Path "C:\L\Birthday\Fun", the
                                // segments "birthday" and "fun" give layouts/layout1[@name =
                                // "birthday"]/layout2[@name = "fun"]/layout3. XPath equality is
                                // case-sensitive, so the name attributes must match the lowercased
                                // segments.
                                var segments = Path.ToLower().Replace(originalPath.Replace("Layoutsall.xml", "").ToLower(), "").Split(new char[] { '\\' });
                                for (int i = 0; i < segments.Length; i++)
                                {
                                    xpathquery += @"[@name = """ + segments[i] + @"""]/layout" + (i + 2).ToString();
                                }

                            }
                            XmlNodeList nodes = xDoc.SelectNodes(xpathquery);

                            foreach (XmlNode node in nodes)
                            {
                                // Child paths are built from the catalog name, not checked on
                                // disk.
                                string filepath = Path.TrimEnd(new char[] { '\\' }) + "\\" + node.Attributes["name"].Value;
                                if (IsValidForFilter(filepath))
                                {
                                    TemplateCategoryItem item = new TemplateCategoryItem();
                                    item.IsESDVersion = true;
                                    // basepath is set before Path so the index load started by the
                                    // Path change can compute its relative key.
                                    item.basepath = basepath;
                                    item.Parent = this;
                                    item.Path = filepath;
                                    item.Icon = LoadIcon(filepath, FallbackIcon);

                                    String name = node.Attributes["name"].Value;
                                    if (HasTwoCharPrefix)
                                    {
                                        item.Name = IsTopRoot ? name : name.Remove(0, 2);
                                    }
                                    else
                                    {
                                        item.Name = name;
                                    }
                                    TextInfo enUsTextInfo = new CultureInfo("en-US", false).TextInfo;
                                    // en-US title casing turns "birthday cards" into "Birthday
                                    // Cards". This is applied only to catalog-built names.
                                    item.Name = enUsTextInfo.ToTitleCase(item.Name);
                                    children.Add(item);
                                }
                            }
                        }

                    }
                }
                else
                {
                    // Non-ESD mode: drives for an empty Path, otherwise the folder's subfolders
                    // and .lax files.
                    if (String.IsNullOrEmpty(Path) && !DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                    {
                        string[] drives = Directory.GetLogicalDrives();

                        foreach (string driveName in drives)
                        {
                            TemplateCategoryItem categoryItem = new TemplateCategoryItem();
                            categoryItem.Parent = this;
                            categoryItem.Path = driveName;
                            categoryItem.Name = driveName;
                            children.Add(categoryItem);
                        }
                    }
                    else if (System.IO.Directory.Exists(Path))
                    {
                        DirectoryInfo rootInfo = new DirectoryInfo(Path);

                        // Add Categories                    
                        foreach (DirectoryInfo subDir in rootInfo.GetDirectories())
                        {
                            if (IsValidForFilter(subDir.FullName))
                            {
                                if (subDir.Name == TemplateCategoryItem.BlankFolderName)
                                {
                                    TemplateCategoryItem blankFolderCategoryItem = new TemplateCategoryItem();
                                    // Sets the field directly rather than the Path property, then
                                    // builds the blank folder's children on a temporary item.
                                    blankFolderCategoryItem._path = subDir.FullName;
                                    ObservableCollection<CategoryItem> blankFolderChildren = blankFolderCategoryItem.BuildCategoryChildrenOverride();
                                    foreach (CategoryItem blankItem in blankFolderChildren)
                                    {
                                        // Reparented so the lifted entries belong to this item,
                                        // not to the temporary one.
                                        blankItem.Parent = this;
                                        children.Add(blankItem);     
                                    }
                                }
                                else
                                {
                                    TemplateCategoryItem item = new TemplateCategoryItem();
                                    item.Parent = this;
                                    item.Path = subDir.FullName;
                                    item.Icon = LoadIcon(subDir.FullName, FallbackIcon);

                                    if (HasTwoCharPrefix)
                                    {
                                        item.Name = IsTopRoot ? subDir.Name : subDir.Name.Remove(0, 2);
                                    }
                                    else
                                    {
                                        item.Name = subDir.Name;
                                    }
                                    item.IsRootLevel = true;

                                    children.Add(item);
                                }
                            }
                        }

                        // Add Files
                        foreach (FileInfo fileInfo in rootInfo.GetFiles("*.lax", SearchOption.TopDirectoryOnly))
                        {
                            if (IsValidForFilter(fileInfo.FullName))
                            {
                                TemplateCategoryItem item = new TemplateCategoryItem();
                                item.Parent = this;
                                item.Path = fileInfo.FullName;
                                item.Icon = LoadIcon(fileInfo.FullName, FallbackIcon);
                                String name = fileInfo.Name.Remove(fileInfo.Name.LastIndexOf('.'));
                                if (HasTwoCharPrefix)
                                {
                                    item.Name = IsTopRoot ? name : name.Remove(0, 2);
                                }
                                else
                                {
                                    item.Name = name;
                                }

                                children.Add(item);
                            }
                        }
                    }
                }


                //Now, sort the Children before returning
                ObservableCollection<CategoryItem> sortedItems = new ObservableCollection<CategoryItem>();

                // Sorted by Name with the default string comparison, after any prefix stripping
                // and title casing.
                foreach (CategoryItem categoryItem in from category in children orderby category.Name select category)
                    sortedItems.Add(categoryItem);

                children = sortedItems;
            }
            catch (Exception)
            {
            }
            return children;
        }

        /// <summary>
        /// Builds the layout items of this node. It uses catalog "layoutfile" nodes in ESD catalog
        /// mode, or the image names inside a .lax file otherwise. On success it stores the list in
        /// contentChildren.
        /// </summary>
        public override ObservableCollection<ContentItem> BuildContentChildrenOverride()
        {
            ObservableCollection<ContentItem> children = new ObservableCollection<ContentItem>();
            try
            {
                if (IsESDVersion)
                {
                    if (string.IsNullOrEmpty(originalPath))
                    {
                        // With no catalog chosen yet, the catalog is assumed to sit in Path's
                        // parent folder: "C:\L\Birthday" gives "C:\L\Layouts.xml". A Path without
                        // a backslash throws and yields an empty list.
                        int pos = Path.LastIndexOf('\\');
                        String strPathBase = Path.Substring(0, pos) + "\\";

                        originalPath = strPathBase + "Layouts.xml";
                        originalIndexPath = strPathBase + "Layouts_index.dat";
                    }

                    if (System.IO.File.Exists(originalPath) && !Path.Contains(@"layouts - blanks\en-us"))
                    {
                        string xpathquery = "layouts";
                        if (xDoc == null)
                        {
                            lock (loadXmlobj)
                            {
                                if (xDoc == null)
                                {
                                    xDoc = new XmlDocument();
                                    using (XmlTextReader xmlReader = new XmlTextReader(originalPath))
                                    {
                                        xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                                        xDoc.Load(xmlReader);
                                    }
                                }
                            }
                        }

                        // For "C:\L\Birthday\Fun" under "c:\l\" this gives layouts/layout1[@name =
                        // "birthday"]/layout2[@name = "fun"]. The query below appends
                        // "/layoutfile".
                        var segments = Path.ToLower().Replace(originalPath.Replace("Layoutsall.xml", "").ToLower(), "").Split(new char[] { '\\' });
                        for (int i = 0; i < segments.Length; i++)
                        {
                            xpathquery += @"/layout" + (i + 1).ToString() + @"[@name = """ + segments[i] + @"""]";
                        }

                        XmlNodeList nodes = xDoc.SelectNodes(xpathquery + @"/layoutfile");

                        foreach (XmlNode node in nodes)
                        {
                            var item = new TemplateImageItem();
                            item.IsESDVersion = true;
                            // The catalog "index" attribute must fit in Int16. It also serves as
                            // the key in the card-pack table.
                            item.LAXIndex = Convert.ToInt16(node.Attributes["index"].Value);
                            if (node.Attributes["CardPackID"] != null)
                            {
                                string cardPackRoot = originalPath.Replace("Layoutsall.xml", "");
                                cardPackRoot = cardPackRoot.Replace("Layouts", "Layouts - CardPacks");
                                cardPackRoot = cardPackRoot + node.Attributes["CardPackID"].Value + "\\";
                                // For CardPackID "P1", parent path "Fun" and name "a.lax", this
                                // gives "...\Layouts - CardPacks\P1\Fun\a.lax".
                                item.LAXPath = cardPackRoot + node.ParentNode.Attributes["path"].Value + "\\" + node.Attributes["name"].Value;
                                if (!cardPackIndexTable.ContainsKey(node.Attributes["CardPackID"].Value))
                                {
                                    var subTable = new Dictionary<int, int>();
                                    // children.Count is the position the item is about to take, so
                                    // GetLayoutsBySearch can find it later. A repeated index
                                    // within one pack throws, which ends the build.
                                    subTable.Add(item.LAXIndex, children.Count);
                                    cardPackIndexTable.Add(node.Attributes["CardPackID"].Value, subTable);
                                }
                                else
                                {
                                    Dictionary<int, int> subTable = cardPackIndexTable[node.Attributes["CardPackID"].Value];
                                    subTable.Add(item.LAXIndex, children.Count);
                                }
                            }
                            else
                            {
                                item.LAXPath = originalPath.Replace("Layoutsall.xml", "") + node.ParentNode.Attributes["path"].Value + "\\" + node.Attributes["name"].Value;
                            }
                            
                            item.Name = GetImageDisplayName(node.Attributes["name"].Value);
                            item.Parent = this;
                            children.Add(item);
                        }

                        // Stored only when the loop finishes, so a failed build leaves the earlier
                        // contentChildren in place.
                        this.contentChildren = children;
                    }
                    else if (System.IO.File.Exists(Path))
                    {
                        ESDImgProcessor imgprocessor = new ESDImgProcessor();
                        List<string> nameList = imgprocessor.GetImageNameList(Path);
                        // LAXIndex is 1-based here, matching the 1-based search ids.
                        for (int i = 1; i <= nameList.Count; i++)
                        {
                            var item = new TemplateImageItem();
                            item.IsESDVersion = true;
                            item.LAXIndex = i;
                            item.LAXPath = Path;
                            item.Name = nameList[i - 1];
                            item.Parent = this;
                            children.Add(item);
                        }

                        this.contentChildren = children;
                    }
                }
                else if (System.IO.File.Exists(Path))
                {
                    List<String> nameList = AexProcessor.GetImageNameList(Path);
                    for (int i = 1; i <= nameList.Count; i++)
                    {
                        var item = new TemplateImageItem();
                        item.LAXIndex = i;
                        item.LAXPath = this.Path;
                        // GetImageDisplayName changes names only for ESD items, so names from
                        // AexProcessor pass through unchanged.
                        item.Name = GetImageDisplayName(nameList[i - 1]);
                        item.Parent = this;
                        children.Add(item);
                    }

                    this.contentChildren = children;
                }
            }
            catch (Exception)
            {
            }
            return children;
        }

        public override ObservableCollection<ContentItem> BuildSearchResultOverride()
        {
            // The keyword is lowercased before it is passed to the search index.
            string searchPhrase = SearchKeyword.ToLower();
            return BuildSearchResultRecursively(searchPhrase);
        }


        private string GetImageDisplayName(string imageName)
        {
            try
            {
                // Strips every extension and then the leading digits: "03Beach.final.png" becomes
                // "03Beach" and then "Beach".
                if (IsESDVersion)
                {
                    while (-1 != imageName.LastIndexOf('.'))
                    {
                        imageName = imageName.Remove(imageName.LastIndexOf('.'));
                    }

                    int i = 0;
                    // An all-digit name such as "123" runs the index past the end and throws. The
                    // catch then returns "123", because the extensions were already removed.
                    while (char.IsDigit(imageName, i))
                    {
                        i++;
                    }
                    imageName = imageName.Substring(i);
                }
            }
            catch (Exception)
            {
            }
            return imageName;

        }

        // ------------------
        // IKeywordAnalyst
        // ------------------

        public List<string> GetSupportedKeywords()
        {
            // Collects the keywords of this item's index, of its card-pack indexes, and then
            // recursively of every child category that implements IKeywordAnalyst.
            List<string> list = new List<string>();
            using (var enumerator = m_SearchIndex.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    list.Add(enumerator.Current.Keyword);
                }
            }

            foreach (KeyValuePair<string, se_SearchIndex<se_SearchItemIntId>> searchIndex in m_cpsearchIndexList)
            {
                using (var enumerator = searchIndex.Value.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        list.Add(enumerator.Current.Keyword);
                    }
                }
            }

            bool bAddedKeyword = false;
            foreach (CategoryItem item in CategoryChildren)
            {
                IKeywordAnalyst analyst = item as IKeywordAnalyst;
                if (null != analyst)
                {
                    List<string> listCat = analyst.GetSupportedKeywords();
                    list.AddRange(listCat);
                    bAddedKeyword = bAddedKeyword || listCat.Count > 0;
                }
            }

            // Duplicates are removed only when some child contributed keywords. Otherwise repeats
            // from this item's own indexes stay in the list.
            if (bAddedKeyword)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string s in list)
                {
                    // Comparison ignores case, and the first spelling seen stays as the key, so
                    // "Beach" and then "beach" keep "Beach".
                    dict[s] = s;
                }
                list = new List<string>(dict.Keys);
            }

            return list;
        }
    }
}
