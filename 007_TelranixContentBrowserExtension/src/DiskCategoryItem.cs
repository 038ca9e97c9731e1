/*
 * Builds a tree of DiskCategoryItem nodes from an XML content tree and sorts its categories by
 * name at every level. When add-on packs are given, their XML is merged into the main document
 * first. Leaf categories hold content items whose ContentIndex ties them to entries in a search
 * index. Indexes come from "_index.dat" files beside each XML file or, when IsESDVersion is set,
 * from one packed ContentTree_index.dat read into static dictionaries that every instance shares.
 * Favourites are read from and written to an XML file by walking the same tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ContentBroswer.Core;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using Welridex.SearchEngine;

namespace Telranix.ContentBrowser.Extension
{
    /// <summary>
    /// Each instance is one category node: it holds either ContentChildren (a leaf) or
    /// CategoryChildren, and the same recursive walk is used for loading, searching and favourites.
    /// </summary>
    public class DiskCategoryItem : CategoryItem
    {
        /// <summary>
        /// Set by LoadContentTree to the directory of the main XML file and copied to every child
        /// in LoadCategoryNode; many branches choose behaviour by testing its lowercased text.
        /// </summary>
        private string basepath = string.Empty;
        /// <summary>
        /// Search indexes for this node's content; an empty list means nothing is loaded yet, which
        /// is the guard used by LoadSearchIndex, GetSearchResult and AsyncLoadSearchIndex.
        /// </summary>
        private List<se_SearchIndex<se_SearchItemIntId>> _searchIndexList = new List<se_SearchIndex<se_SearchItemIntId>>();

        /// <summary>
        /// The source file of each index loaded without ESD, whose items are numbered from 1 per
        /// source: this category's Path or a pack path, the same as its items' ContentPath.
        /// </summary>
        private Dictionary<se_SearchIndex<se_SearchItemIntId>, string> _searchIndexSources = new Dictionary<se_SearchIndex<se_SearchItemIntId>, string>();

        /// <summary>
        /// Static, so shared by every node: key is a lowercased path relative to basepath with a
        /// ".lax" or ".aex" extension, value is the serialized index bytes later passed to
        /// LoadBinary.
        /// </summary>
        private static Dictionary<string, byte[]> searchIndexDict = new Dictionary<string, byte[]>();

        /// <summary>
        /// Static map from pack key to pack folder, e.g. "C:\packs\P1\tree.xml" gives key "P1" and
        /// value "C:\packs\P1"; the keys also appear as CardPackID attributes in the merged XML.
        /// </summary>
        private static Dictionary<string, string> cardPackDict = new Dictionary<string, string>();

        /// <summary>
        /// Static map from pack key to that pack's own index dictionary; an entry exists only for
        /// packs whose ContentTree_index.dat was found.
        /// </summary>
        private static Dictionary<string, Dictionary<string, byte[]>> cardPackSearchIndexDictList = new Dictionary<string, Dictionary<string, byte[]>>();

        /// <summary>
        /// Taken while indexes are loaded, by a search or by AsyncLoadSearchIndex on a pool thread,
        /// as both fill the static dictionaries and the nodes' index lists.
        /// </summary>
        private static readonly object searchIndexLock = new object();

        public bool IsESDVersion { get; set; }

        /// <summary>
        /// Pack XML file paths whose content lives in this category, filled by LoadCategoryNode on
        /// its non-ESD or blanks branch, each path once; index files are looked for beside them.
        /// </summary>
        private List<string> cardPackPathList;

        //加载索引文件
        private void LoadIndexFileToMemory(Dictionary<string, byte[]> searchIndexDict, string indexpath)
        {
            FileStream fileStream = null;
            BinaryReader reader = null;
            try
            {
                // The file is a run of records: Int32 total length len, Int32 key length k, then k
                // UTF-8 key bytes and len - k value bytes.
                fileStream = new FileStream(indexpath, FileMode.Open, FileAccess.Read);
                reader = new BinaryReader(fileStream);
                int filelen = (int)fileStream.Length;
                int j = 0;
                while (j < filelen)
                {
                    int len = reader.ReadInt32();
                    int keybytelen = reader.ReadInt32();
                    int valuebyteslen = len - keybytelen;
                    byte[] keybuffer = new byte[keybytelen];
                    byte[] valuebuffer = new byte[valuebyteslen];
                    reader.Read(keybuffer, 0, keybytelen);
                    reader.Read(valuebuffer, 0, valuebyteslen);
                    string key = Encoding.UTF8.GetString(keybuffer, 0, keybytelen);
                    // Add throws on a key already present; that exception, like a truncated file,
                    // is caught below, so entries read before it stay in the dictionary and the
                    // rest are dropped.
                    searchIndexDict.Add(key, valuebuffer);
                    // Each record takes its two 8 bytes of header plus len bytes, e.g. len 20 with
                    // a 6-byte key gives a 14-byte value and the next record starts 28 bytes on.
                    j += len + 8;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        //加载索引
        private void LoadSearchIndex()
        {
            // Runs only while this node has no loaded index, so calling it again after a load does
            // nothing for this node.
            lock (searchIndexLock)
            if (_searchIndexList.Count == 0)
            {

                // The ESD branch reads the packed index; blanks layouts are excluded and fall to
                // the per-file branches below.
                if (IsESDVersion && !basepath.ToLower().Contains("layouts - blanks\\en-us"))
                {
                    // Stays true unless this node finds its own index, in which case its children
                    // are not visited.
                    bool visitChildren = true;
                    // The root node, whose Path equals basepath, fills the static dictionaries
                    // from the packed file; the root itself gets no index, and its children then
                    // look up their own entries.
                    if (Path.ToLower() == basepath.ToLower())
                    {
                        string indexpath = Path.ToLower() + "\\ContentTree_index.dat";
                        //加载索引文件到内存  
                        if (File.Exists(indexpath))
                        {
                            LoadIndexFileToMemory(searchIndexDict, indexpath);
                        }
                        // Pack indexes are loaded only under the "layouts\en-us" tree.
                        if (basepath.ToLower().Contains("layouts\\en-us"))
                        {
                            foreach (KeyValuePair<string, string> cardPack in cardPackDict)
                            {
                                string indexcardpackpath = cardPack.Value + "\\ContentTree_index.dat";
                                if (File.Exists(indexcardpackpath))
                                {
                                    Dictionary<string, byte[]> tempDict = new Dictionary<string, byte[]>();
                                    LoadIndexFileToMemory(tempDict, indexcardpackpath);

                                    cardPackSearchIndexDictList[cardPack.Key] = tempDict;
                                }
                            }
                        }
                    }
                    else
                    {
                        //加载索引
                        string indexrelativepath = Path.ToLower().Replace(basepath.ToLower(), "").TrimStart(new char[] { '\\' });
                        // The relative key, e.g. basepath "c:\app\layouts\en-us" and Path
                        // "c:\app\layouts\en-us\cards\birthday" give "cards\birthday", which has
                        // no extension and becomes "cards\birthday.lax", or ".aex" when the path
                        // contains "graphic".
                        string fileext = System.IO.Path.GetExtension(indexrelativepath);
                        if (string.IsNullOrEmpty(fileext))
                        {
                            indexrelativepath += Path.ToLower().Contains("graphic") ? ".aex" : ".lax";
                        }
                        // The main index is added first, so pack indexes found below follow it in
                        // _searchIndexList.
                        if (searchIndexDict.Count > 0 && searchIndexDict.ContainsKey(indexrelativepath))
                        {
                            se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                            searchIndex.LoadBinary(searchIndexDict[indexrelativepath]);
                            _searchIndexList.Add(searchIndex);
                            visitChildren = false;
                        }
                        if (basepath.ToLower().Contains("layouts\\en-us"))
                        {
                            foreach (KeyValuePair<string, string> cardPack in cardPackDict)
                            {
                                // Each pack with an entry under the same relative key adds one
                                // more index to this node.
                                if (cardPackSearchIndexDictList.ContainsKey(cardPack.Key) && cardPackSearchIndexDictList[cardPack.Key].Count > 0 && cardPackSearchIndexDictList[cardPack.Key].ContainsKey(indexrelativepath))
                                {
                                    se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                                    searchIndex.LoadBinary(cardPackSearchIndexDictList[cardPack.Key][indexrelativepath]);
                                    _searchIndexList.Add(searchIndex);
                                }
                            }
                        }
                    }
                    // Nodes without their own entry pass the load on to every child, so the whole
                    // subtree is covered from the root.
                    if (visitChildren)
                    {
                        foreach (DiskCategoryItem ci in CategoryChildren)
                        {
                            ci.LoadSearchIndex();
                        }
                    }
                }
                else if (File.Exists(Path) || cardPackPathList != null)//如果是xml文件的Path指向xml文件
                {
                    // Non-ESD: the index sits beside the XML file with "_index.dat" appended to
                    // its name, e.g. "tree.xml" gives "tree_index.dat".
                    if (File.Exists(Path))
                    {
                        string dir = System.IO.Path.GetDirectoryName(Path);
                        string file = System.IO.Path.GetFileNameWithoutExtension(Path) + "_index.dat";
                        string indexPath = System.IO.Path.Combine(dir, file);

                        se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                        searchIndex.Load(indexPath);
                        _searchIndexList.Add(searchIndex);
                        _searchIndexSources[searchIndex] = Path;
                    }
                    // Pack content of this category adds one index per pack XML path that exists,
                    // located by the same naming rule.
                    if (cardPackPathList != null)
                    {
                        foreach (string cppath in cardPackPathList)
                        {
                            if (File.Exists(cppath))
                            {
                                string dir = System.IO.Path.GetDirectoryName(cppath);
                                string file = System.IO.Path.GetFileNameWithoutExtension(cppath) + "_index.dat";
                                string indexPath = System.IO.Path.Combine(dir, file);

                                se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                                searchIndex.Load(indexPath);
                                _searchIndexList.Add(searchIndex);
                                _searchIndexSources[searchIndex] = cppath;
                            }
                        }
                    }
                }
                else//如果不存在xml文件，递归load index.
                {
                    // A node with neither an XML file nor pack paths only delegates to its
                    // children.
                    foreach (DiskCategoryItem ci in this.CategoryChildren)
                    {
                        ci.LoadSearchIndex();
                    }
                }
            }

        }
        /// <summary>
        /// Depth-first search for the node whose Path equals path, ignoring case; returns the first
        /// match or null.
        /// </summary>
        public DiskCategoryItem GetCategoryItem(string path)
        {
            string temppath = Path;
            // In ESD mode the userFolder part of this node's Path is replaced by appFolder before
            // comparing, so callers pass the app-folder form of the path.
            if (IsESDVersion && Path.Contains(ESDImageProcessor.ESDImgProcessor.userFolder))
            {
                temppath = temppath.Replace(ESDImageProcessor.ESDImgProcessor.userFolder, ESDImageProcessor.ESDImgProcessor.appFolder);
            }
            if (String.Compare(temppath, path, true) == 0)
            {
                return this;
            }
            foreach (DiskCategoryItem ci in CategoryChildren)
            {
                DiskCategoryItem ret = ci.GetCategoryItem(path);
                if (ret != null)
                    return ret;
            }
            return null;
        }
        /// <summary>
        /// Collects matches from this node and then from every child category, so calling it on the
        /// root searches the whole tree.
        /// </summary>
        public override List<ContentItem> GetSearchResult(string keyword)
        {
            List<ContentItem> results = new List<ContentItem>();

            // A null or empty keyword returns every content item in the subtree.
            if (String.IsNullOrEmpty(keyword))
            {
                if (ContentChildren.Count > 0)
                {
                    results.AddRange(ContentChildren);
                }
            }
            else
            {
                if (ContentChildren.Count > 0)
                {
                    // Categories under "bonus graphics" skip the indexes and match on item name
                    // alone.
                    if (!basepath.ToLower().Contains("bonus graphics"))
                    {
                        // Loads indexes on first search if AsyncLoadSearchIndex has not filled
                        // this node yet, using the same lookups as LoadSearchIndex.
                        lock (searchIndexLock)
                        if (_searchIndexList.Count == 0)//如果索引文件没有在内存列表里
                        {
                            if (IsESDVersion)
                            {
                                // The packed file is read only while the static dictionary is
                                // empty, so whichever node searches first loads it for all nodes.
                                if (searchIndexDict.Count == 0)//索引文件没有在内存字典里
                                {
                                    string indexpath = basepath.ToLower() + "\\ContentTree_index.dat";
                                    //加载索引文件到内存
                                    if (File.Exists(indexpath))
                                    {
                                        LoadIndexFileToMemory(searchIndexDict, indexpath);
                                    }
                                }
                                // Pack dictionaries are loaded only while none exist yet.
                                if (basepath.ToLower().Contains("layouts\\en-us") && cardPackSearchIndexDictList.Count == 0)
                                {
                                    foreach (KeyValuePair<string, string> cardPack in cardPackDict)
                                    {
                                        string indexcardpackpath = cardPack.Value + "\\ContentTree_index.dat";
                                        if (File.Exists(indexcardpackpath))
                                        {
                                            Dictionary<string, byte[]> tempDict = new Dictionary<string, byte[]>();
                                            LoadIndexFileToMemory(tempDict, indexcardpackpath);

                                            cardPackSearchIndexDictList[cardPack.Key] = tempDict;
                                        }
                                    }
                                }

                                //搜索
                                string indexrelativepath = Path.ToLower().Replace(basepath.ToLower(), "").TrimStart(new char[] { '\\' });
                                // Same relative key rule as in LoadSearchIndex, e.g.
                                // "cards\birthday" becomes "cards\birthday.lax".
                                string fileext = System.IO.Path.GetExtension(indexrelativepath);
                                if (string.IsNullOrEmpty(fileext))
                                {
                                    indexrelativepath += Path.ToLower().Contains("graphic") ? ".aex" : ".lax";
                                }
                                if (searchIndexDict.Count > 0 && searchIndexDict.ContainsKey(indexrelativepath))
                                {
                                    se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                                    searchIndex.LoadBinary(searchIndexDict[indexrelativepath]);
                                    _searchIndexList.Add(searchIndex);
                                }
                                if (basepath.ToLower().Contains("layouts\\en-us"))
                                {
                                    foreach (KeyValuePair<string, string> cardPack in cardPackDict)
                                    {
                                        if (cardPackSearchIndexDictList.ContainsKey(cardPack.Key) && cardPackSearchIndexDictList[cardPack.Key].Count > 0 && cardPackSearchIndexDictList[cardPack.Key].ContainsKey(indexrelativepath))
                                        {
                                            se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                                            searchIndex.LoadBinary(cardPackSearchIndexDictList[cardPack.Key][indexrelativepath]);
                                            _searchIndexList.Add(searchIndex);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-ESD: the index file is derived from Path by the "_index.dat"
                                // naming rule, then each existing pack path adds its own.
                                string dir = System.IO.Path.GetDirectoryName(Path);
                                string file = System.IO.Path.GetFileNameWithoutExtension(Path) + "_index.dat";
                                string indexPath = System.IO.Path.Combine(dir, file);

                                se_SearchIndex<se_SearchItemIntId> searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                                searchIndex.Load(indexPath);
                                _searchIndexList.Add(searchIndex);
                                _searchIndexSources[searchIndex] = Path;

                                if (cardPackPathList != null)
                                {
                                    foreach (string cppath in cardPackPathList)
                                    {
                                        if (File.Exists(cppath))
                                        {
                                            dir = System.IO.Path.GetDirectoryName(cppath);
                                            file = System.IO.Path.GetFileNameWithoutExtension(cppath) + "_index.dat";
                                            indexPath = System.IO.Path.Combine(dir, file);

                                            searchIndex = new se_SearchIndex<se_SearchItemIntId>();
                                            searchIndex.Load(indexPath);
                                            _searchIndexList.Add(searchIndex);
                                            _searchIndexSources[searchIndex] = cppath;
                                        }
                                    }
                                }
                            }
                        }

                        // Each index is queried with the keyword, and hits from every index are
                        // added to the results.
                        foreach (se_SearchIndex<se_SearchItemIntId> si in _searchIndexList)
                        {
                            var items = si.QueryItemsBySearchExpression(keyword);
                            if (items == null) continue;

                            // Index ids are offset from list positions by GetSearchIndexBase: with
                            // base 1, id 3 selects ContentChildren[2]; ids that fall outside the
                            // list are skipped by the catch below. An index with a known source
                            // selects that source's item numbered id - base + 1 instead, as each
                            // source numbers its own items.
                            int indexBase = GetSearchIndexBase();
                            string source;
                            _searchIndexSources.TryGetValue(si, out source);
                            foreach (se_SearchItemIntId item in items)
                            {
                                try
                                {
                                    ContentItem ci = source == null ? ContentChildren[item.Id - indexBase]
                                        : ContentChildren.FirstOrDefault(c => ((DiskContentItem)c).ContentPath == source && ((DiskContentItem)c).ContentIndex == item.Id - indexBase + 1);
                                    if (ci != null)
                                        results.Add(ci);
                                }
                                catch (ArgumentOutOfRangeException)
                                {
                                }
                            }
                        }
                        // Blank templates also match by case-insensitive name substring, adding
                        // only items the index did not already return.
                        if (basepath.ToLower().Contains("layouts - blanks\\en-us"))
                        {
                            foreach (ContentItem ci in ContentChildren)
                            {
                                if (ci.Name.ToLower().Contains(keyword.ToLower()) && !results.Contains(ci))
                                {
                                    results.Add(ci);
                                }
                            }
                        }
                    }
                    else
                    {
                        foreach (ContentItem ci in ContentChildren)
                        {
                            if (ci.Name.ToLower().Contains(keyword.ToLower()) && !results.Contains(ci))
                            {
                                results.Add(ci);
                            }
                        }
                    }
                }
            }

            // Runs for every node, including leaves, after its own matches, so child results
            // follow parent results.
            foreach (CategoryItem ci in CategoryChildren)
            {
                List<ContentItem> subCiSearchResults = ci.GetSearchResult(keyword);
                results.AddRange(subCiSearchResults);
            }

            return results;
        }

        /// <summary>
        /// Backing fields raise PropertyChanged on every set, even when the value is unchanged, so
        /// bound tree views stay in step.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Delegate whose BeginInvoke runs LoadSearchIndex on a thread-pool thread.
        /// </summary>
        private delegate void AsynLoadSearchIndexDelegate(DiskCategoryItem ci);

        /// <summary>
        /// Starts a background load only when this node has no index yet; the call returns at once
        /// and the work finishes later.
        /// </summary>
        public void AsyncLoadSearchIndex()
        {
            if (_searchIndexList.Count == 0)
            {
                AsynLoadSearchIndexDelegate loadDelegate = new AsynLoadSearchIndexDelegate(AsynLoadSearchIndexThread);
                loadDelegate.BeginInvoke(this, new AsyncCallback(AsynLoadSearchIndexThread_Completed), null);
            }
        }

        private void AsynLoadSearchIndexThread(DiskCategoryItem ci)
        {
            ci.LoadSearchIndex();
        }
        /// <summary>
        /// EndInvoke completes the asynchronous call and rethrows here any exception thrown by
        /// LoadSearchIndex, which is dropped so the pool thread does not end the process.
        /// </summary>
        private void AsynLoadSearchIndexThread_Completed(IAsyncResult iar)
        {
            AsyncResult asyncResult = iar as AsyncResult;
            AsynLoadSearchIndexDelegate loadDelegate = asyncResult.AsyncDelegate as AsynLoadSearchIndexDelegate;
            try
            {
                loadDelegate.EndInvoke(iar);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Offset between ids in the search index and zero-based positions in ContentChildren; 0
        /// here, overridden where ids start at 1.
        /// </summary>
        protected virtual int GetSearchIndexBase()
        {
            return 0;
        }

        /// <summary>
        /// IsESDVersion must be set before this call, because LoadCategoryNode copies it to each
        /// child as the child is created.
        /// </summary>
        public void LoadContentTree(string xmlPath)
        {
            string basePath = System.IO.Path.GetDirectoryName(xmlPath);
            this.basepath = basePath;
            XmlDocument document = new XmlDocument();
            // With no resolver set, external entities and DTDs referenced by the file are not
            // fetched.
            document.XmlResolver = null;
            document.Load(xmlPath);
            XmlElement root = document.DocumentElement;
            if (root != null)
            {
                // The tree is built from the root's first child node, which becomes this node
                // itself.
                LoadCategoryNode(root.FirstChild as XmlElement, this, basePath);
                SortCategories();
            }
        }

        /// <summary>
        /// Same as the single-argument overload, but each pack XML is merged into the main document
        /// before the tree is built.
        /// </summary>
        public void LoadContentTree(string xmlPath, List<string> CardPkgList)
        {
            string basePath = System.IO.Path.GetDirectoryName(xmlPath);
            this.basepath = basePath;
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(xmlPath);

            //读取CardPackgeList
            if (CardPkgList != null)
            {
                foreach (string cppath in CardPkgList)
                {
                    // The pack key is the second-to-last path segment, i.e. the name of the folder
                    // holding the pack XML.
                    string[] pArray = cppath.Split(new char[] { '\\' });
                    string key = pArray[pArray.Length - 2];
                    string value = System.IO.Path.GetDirectoryName(cppath);
                    // Packs whose key is already in the static dictionary are skipped, also on
                    // later calls from any instance.
                    if (!cardPackDict.ContainsKey(key))
                    {
                        cardPackDict.Add(key, value);

                        XmlDocument cardpackDoc = new XmlDocument();
                        cardpackDoc.XmlResolver = null;
                        cardpackDoc.Load(cppath);
                        XmlElement cardpackroot = cardpackDoc.DocumentElement;
                        if (cardpackroot != null)
                        {
                            // Merging happens at the XML level, so LoadCategoryNode later sees one
                            // document with CardPackID marking pack content.
                            AppendCategoryNode(cardpackroot.FirstChild as XmlElement, document, "/", key);
                        }
                    }
                }
            }

            XmlElement root = document.DocumentElement;
            if (root != null)
            {
                LoadCategoryNode(root.FirstChild as XmlElement, this, basePath);
                SortCategories();
            }
        }

        private void AppendCategoryNode(XmlElement elem, XmlDocument doc, string xParentPath, string cardPackID)
        {
            // XPath to the matching node, e.g. parent "/" and element "category" named "Cards"
            // give "//category[@name="Cards"]", and a child named "Birthday" then appends
            // "/category[@name="Birthday"]".
            string xPath = xParentPath + "/" + elem.Name + "[@name=\"" + elem.Attributes["name"].Value + "\"]";
            //如果xmldocument中不存在匹配选择节点，则直接插入新节点, 可以复用父节点。
            XmlNode foundNode = doc.SelectSingleNode(xPath);
            // No match: the whole pack subtree is imported and each selected contentfile element
            // is tagged with the pack key.
            if (foundNode == null)
            {
                XmlNode appendNode = doc.ImportNode(elem, true);
                XmlNodeList indexnodelist = appendNode.SelectNodes("//contentfile");
                foreach (XmlNode indexnode in indexnodelist)
                {
                    XmlAttribute cardPackAttribute = doc.CreateAttribute("CardPackID");
                    cardPackAttribute.Value = cardPackID;
                    indexnode.Attributes.Append(cardPackAttribute);
                }
                // A top-level pack node goes directly under the main document element.
                if (xParentPath == "/")
                {
                    //如果新建的节点就是顶级节点。则插入document element.
                    doc.DocumentElement.AppendChild(appendNode);
                }
                else
                {
                    XmlNode parentNode = doc.SelectSingleNode(xParentPath);
                    parentNode.AppendChild(appendNode);
                }
            }
            else
            {
                //如果xmldocument中已经存在匹配选择的节点，则将elem节点的子节点与foundNode的子节点进行合并。同时规避重复节点的问题。
                if (elem.Attributes["hascontent"] != null)
                {
                    // A matching leaf category receives every child of the pack element, each
                    // tagged with the pack key; children are appended as-is, without name
                    // matching.
                    foreach (XmlElement chelem in elem.ChildNodes)
                    {
                        XmlNode importednode = doc.ImportNode(chelem, true);
                        XmlAttribute cardPackAttribute = doc.CreateAttribute("CardPackID");
                        cardPackAttribute.Value = cardPackID;
                        importednode.Attributes.Append(cardPackAttribute);
                        foundNode.AppendChild(importednode);
                    }
                }
                else
                {
                    //如果不是最后一个文件夹，则递归拷贝，否则insert到指定节点.
                    foreach (XmlElement chelem in elem.ChildNodes)
                    {
                        // A matching non-leaf category is merged child by child using the XPath
                        // built above as the parent path.
                        AppendCategoryNode(chelem, doc, xPath, cardPackID);
                    }
                }
            }
        }

        //按名排序
        private void SortCategories()
        {
            // Orders by Name with string.CompareTo; a null name on either side compares as equal.
            Comparison<CategoryItem> nameSortedComparer = (left, right) =>
                {
                    return left.Name != null && right.Name != null ? left.Name.CompareTo(right.Name) : 0;
                };
            SortCategoriesByName(this, nameSortedComparer);
        }

        /// <summary>
        /// Sorts the children of one node, then recurses so every level is ordered.
        /// </summary>
        private void SortCategoriesByName(CategoryItem diskCategoryItem, Comparison<CategoryItem> comparer)
        {
            diskCategoryItem.CategoryChildren.Sort(comparer);
            foreach (CategoryItem ci in diskCategoryItem.CategoryChildren)
            {
                SortCategoriesByName(ci, comparer);
            }
        }

        /// <summary>
        /// Each node holds its own lists, which LoadCategoryNode fills.
        /// </summary>
        public override System.Collections.ObjectModel.ObservableCollection<CategoryItem> BuildCategoryChildrenOverride()
        {
            return new System.Collections.ObjectModel.ObservableCollection<CategoryItem>();
        }

        public override System.Collections.ObjectModel.ObservableCollection<ContentItem> BuildContentChildrenOverride()
        {
            return new System.Collections.ObjectModel.ObservableCollection<ContentItem>();
        }

        /// <summary>
        /// Factory hooks: subclasses decide the concrete category and content types; the base
        /// versions throw, so the base class cannot build a tree itself.
        /// </summary>
        protected virtual DiskCategoryItem CreateCategoryInstance()
        {
            throw new Exception("Must override");
        }

        protected virtual DiskContentItem CreateContentInstance()
        {
            throw new Exception("Must override");
        }

        /// <summary>
        /// Hook applied to each category name as it is read from the XML.
        /// </summary>
        protected virtual string FormatCategoryName(string originalName)
        {
            return originalName;
        }

        /// <summary>
        /// Reads the AssemblyConfigurationAttribute of the executing assembly; returns an empty
        /// string when it is absent or empty.
        /// </summary>
        private string AssemblyConfiguration()
        {
            string configuration = "";

            object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyConfigurationAttribute), false);
            if (attributes.Length > 0)
            {
                System.Reflection.AssemblyConfigurationAttribute attribute = (System.Reflection.AssemblyConfigurationAttribute)attributes[0];
                if (attribute.Configuration != "")
                    configuration = attribute.Configuration;
            }

            return configuration;
        }
        /// <summary>
        /// Fills cate from elem, then either adds content items or creates child categories and
        /// recurses into them.
        /// </summary>
        private void LoadCategoryNode(XmlElement elem, DiskCategoryItem cate, string rootPath)
        {
            cate.Name = FormatCategoryName(elem.Attributes["name"].Value);
            // In the "PE" configuration a category named "Home" becomes "All", both on the node
            // and in the XML attribute.
            if (cate.Name == "Home" && AssemblyConfiguration() == "PE")
                cate.Name = elem.Attributes["name"].Value = "All";

            XmlAttribute path = elem.Attributes["path"];
            if (path != null)
            {
                // The path attribute is joined to rootPath, which is passed unchanged down the
                // recursion, so every path is relative to the main XML directory, not to the
                // parent category.
                cate.Path = System.IO.Path.Combine(rootPath, path.Value);
            }
            else
            {
                cate.Path = rootPath;
            }

            // Presence of a hascontent attribute, whatever its value, marks a leaf whose children
            // are content items; otherwise its children are categories.
            bool hasContent = elem.Attributes["hascontent"] != null;

            if (hasContent)
            {
                if (!IsESDVersion || basepath.ToLower().Contains("layouts - blanks"))
                {
                    // Each source has its own 1-based counter, "0" for the main tree plus one per
                    // pack key, matching separate index files per source: children from main, P1,
                    // main get indices 1, 1, 2.
                    Dictionary<string, int> contentindexDict = new Dictionary<string, int>();
                    contentindexDict.Add("0", 1);
                    foreach (string key in cardPackDict.Keys)
                    {
                        contentindexDict.Add(key, 1);
                    }
                    foreach (XmlElement chelem in elem.ChildNodes)
                    {
                        DiskContentItem item = CreateContentInstance();
                        string idString = chelem.Attributes["CardPackID"] != null ? chelem.Attributes["CardPackID"].Value : "0";

                        item.Name = chelem.Attributes["name"].Value;
                        item.Parent = cate;
                        // Pack items point at the pack folder joined with this category's path
                        // attribute instead of cate.Path.
                        item.ContentPath = idString == "0" ? cate.Path : System.IO.Path.Combine(cardPackDict[idString], path.Value);
                        item.IsESDVersion = false;
                        item.ContentIndex = contentindexDict[idString];
                        item.IsBlankTemplate = cate.Path.ToLower().Contains("- blanks");
                        cate.ContentChildren.Add(item);
                        contentindexDict[idString] = contentindexDict[idString] + 1;

                        // Each pack path is recorded once per category, so LoadSearchIndex and
                        // GetSearchResult can find the "_index.dat" beside it.
                        if (idString != "0")
                        {
                            string cardPackPath = System.IO.Path.Combine(cardPackDict[idString], path.Value);
                            if (cate.cardPackPathList == null)
                            {
                                cate.cardPackPathList = new List<string>();
                            }
                            if (!cate.cardPackPathList.Contains(cardPackPath))
                            {
                                cate.cardPackPathList.Add(cardPackPath);
                            }
                        }
                    }
                }
                else
                {
                    // ESD items take their index attribute when present, otherwise a counter from
                    // 1 that advances only for items without one: three children where the second
                    // has index="7" get 1, 7, 2.
                    int j = 1;
                    foreach (XmlElement chelem in elem.ChildNodes)
                    {
                        DiskContentItem item = CreateContentInstance();
                        string idString = chelem.Attributes["CardPackID"] != null ? chelem.Attributes["CardPackID"].Value : "0";

                        item.Name = chelem.Attributes["name"].Value;
                        item.Parent = cate;
                        item.ContentPath = idString == "0" ? cate.Path : System.IO.Path.Combine(cardPackDict[idString], path.Value);
                        item.IsESDVersion = IsESDVersion;
                        item.ContentIndex = chelem.Attributes["index"] == null ? j++ : Convert.ToInt16(chelem.Attributes["index"].Value);
                        item.IsBlankTemplate = false;
                        cate.ContentChildren.Add(item);
                    }
                }
            }
            else{
                // Children inherit IsESDVersion and basepath before recursion, because
                // LoadCategoryNode reads both on the child.
                foreach (XmlElement chelem in elem.ChildNodes)
                {
                    DiskCategoryItem newCate = CreateCategoryInstance();
                    newCate.Parent = cate;
                    newCate.IsESDVersion = IsESDVersion;
                    newCate.basepath = basepath;
                    cate.CategoryChildren.Add(newCate);
                    LoadCategoryNode(chelem, newCate, rootPath);
                }
            }
        }
        #region 管理收藏

        /// <summary>
        /// SaveFavorites writes to this path, so LoadFavorites must run before any save.
        /// </summary>
        private string _favoriteStoragePath;

        /// <summary>
        /// The path is stored even when the file is missing, so a later SaveFavorites creates it;
        /// any read or parse error leaves every flag unmarked.
        /// </summary>
        public void LoadFavorites(string filename)
        {
            _favoriteStoragePath = filename;
            if (!File.Exists(filename))
            {
                return;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filename);

                XmlNodeList favoriteXmlNodes = doc.GetElementsByTagName("favorite");

                // Groups saved indices by their path attribute; repeated entries simply add the
                // index again.
                Dictionary<string, List<int>> favoriteMap = new Dictionary<string, List<int>>();
                foreach (XmlElement xmlNode in favoriteXmlNodes)
                {
                    string path = xmlNode.Attributes["path"].Value;
                    if (!favoriteMap.ContainsKey(path))
                    {
                        favoriteMap.Add(path, new List<int>());
                    }

                    favoriteMap[path].Add(int.Parse(xmlNode.Attributes["index"].Value));
                }

                MarkFavoriteFlag(favoriteMap);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Leaf nodes look up their items' own paths; nodes with content do not recurse, so only
        /// leaves are checked.
        /// </summary>
        private void MarkFavoriteFlag(Dictionary<string, List<int>> favoriteMap)
        {
            if (ContentChildren.Count > 0)
            {
                // BuildFavoriteXmlNode saves each item under its ContentPath, a pack's items under
                // the pack path, with its ContentIndex, so an item is marked when the indices
                // saved under its own path hold its ContentIndex.
                foreach (DiskContentItem item in ContentChildren)
                {
                    if (favoriteMap.ContainsKey(item.ContentPath) && favoriteMap[item.ContentPath].Contains(item.ContentIndex))
                    {
                        item.IsFavorite = true;
                    }
                }
            }
            else
            {
                foreach (DiskCategoryItem cate in CategoryChildren)
                {
                    cate.MarkFavoriteFlag(favoriteMap);
                }
            }
        }

        public List<ContentItem> GetFavorites()
        {
            List<ContentItem> list = new List<ContentItem>();
            GetFavoritesRecursively(list);
            return list;
        }

        /// <summary>
        /// Appends favourite items in tree order into the caller's list; like MarkFavoriteFlag, it
        /// inspects content only on leaves.
        /// </summary>
        public void GetFavoritesRecursively(List<ContentItem> list)
        {
            if (ContentChildren.Count > 0)
            {
                foreach (DiskContentItem item in ContentChildren)
                {
                    if (item.IsFavorite)
                    {
                        list.Add(item);
                    }
                }
            }
            else
            {
                foreach (DiskCategoryItem cate in CategoryChildren)
                {
                    cate.GetFavoritesRecursively(list);
                }
            }
        }

        /// <summary>
        /// Overwrites the file with indented UTF-8 XML: a favorites element holding one favorite
        /// element with path and index per flagged item.
        /// </summary>
        public void SaveFavorites()
        {
            XmlTextWriter writer = new XmlTextWriter(_favoriteStoragePath, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();
            writer.WriteStartElement("favorites");

            BuildFavoriteXmlNode(writer);

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

        private void BuildFavoriteXmlNode(XmlTextWriter writer)
        {
            if (ContentChildren.Count > 0)
            {
                foreach (DiskContentItem item in ContentChildren)
                {
                    if (item.IsFavorite)
                    {
                        writer.WriteStartElement("favorite");
                        writer.WriteAttributeString("path", item.ContentPath);
                        // Writes ContentIndex as-is; MarkFavoriteFlag marks the item with the same
                        // ContentPath and ContentIndex when the file is read back.
                        writer.WriteAttributeString("index", item.ContentIndex.ToString());
                        writer.WriteEndElement();
                    }
                }
            }
            else
            {
                foreach (DiskCategoryItem cate in CategoryChildren)
                {
                    cate.BuildFavoriteXmlNode(writer);
                }
            }
        }

        #endregion
    }
}
