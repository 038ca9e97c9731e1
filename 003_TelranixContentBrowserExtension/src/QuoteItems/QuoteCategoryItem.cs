/*
 * Builds a category tree from a folder: each subfolder and each .qax archive becomes a child
 * QuoteCategoryItem. An archive category fills its content children by enumerating the archive and
 * decoding every entry as a UTF-16 quote. Search runs against an index file stored next to the
 * archive, which LoadIndexData reads when the child category is built. The search results hold
 * 1-based ids that point into ContentChildren. GetSupportedKeywords gathers the keywords of this
 * index and of all child categories.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
namespace Telranix.ContentBrowser.Extension.QuoteItems
{
    using ContentBroswer.Core;
    using ContentBroswer.Core.Utils;

    using Welridex.SearchEngine;
    using AexReader;

    public class QuoteCategoryItem : CategoryItem, IKeywordAnalyst
    {
        protected void LoadIndexData()
        {
            // Folder categories and missing files keep an empty search index.
            if (!File.Exists(this.Path))
            {
                return;
            }

            // Swaps the extension for the index suffix, e.g. "quotes/love.qax" loses ".qax" (4
            // chars) and becomes "quotes/love_index.dat".
            String strSearchFile = this.Path.Remove(this.Path.Length - System.IO.Path.GetExtension(this.Path).Length);
            strSearchFile += "_index.dat";

            if (File.Exists(strSearchFile))
            {
                m_SearchIndex.Load(strSearchFile);
            }
        }

        protected ObservableCollection<ContentItem> GetItemsBySearch(string strSearch)
        {
            se_SearchResult<se_SearchItemIntId> lstResult = m_SearchIndex.QueryItemsBySearchExpression(strSearch);
            List<ContentItem> lstContent = new List<ContentItem>();
            // A null query result yields an empty collection rather than null.
            if (lstResult == null) return new ObservableCollection<ContentItem>(lstContent);

            foreach (se_SearchItemIntId searchItem in lstResult)
            {
                try
                {
                    // Search ids are 1-based, so id 1 maps to ContentChildren[0].
                    lstContent.Add(this.ContentChildren[searchItem.Id - 1]);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // An id outside the children is reported and skipped, so the search still
                    // returns the matches that resolve.
                    Welridex.CSReportError.ReportError(String.Format("Invalid Quote Item Index [{0}] in [{2}], Count: [{1}]",
                                                   searchItem.Id - 1,
                                                   this.ContentChildren.Count,
                                                   this.Path));
                }
            }
            return new ObservableCollection<ContentItem>(lstContent);
        }

        protected se_SearchIndex<se_SearchItemIntId> m_SearchIndex = new se_SearchIndex<se_SearchItemIntId>();

        public override ObservableCollection<CategoryItem> BuildCategoryChildrenOverride()
        {
            ObservableCollection<CategoryItem> lstResult = new ObservableCollection<CategoryItem>();
            try
            {
                if (Directory.Exists(this.Path))
                {
                    DirectoryInfo pathInfo = new DirectoryInfo(this.Path);

                    // Folders are listed before archives, so subfolders come first among the
                    // children.
                    foreach (DirectoryInfo dirInfo in pathInfo.GetDirectories())
                    {
                        QuoteCategoryItem cat = new QuoteCategoryItem();
                        cat.Parent = this;
                        cat.Path = dirInfo.FullName;
                        cat.Name = dirInfo.Name;
                        lstResult.Add(cat);
                    }
                    foreach (FileInfo fileInfo in pathInfo.GetFiles("*.qax", SearchOption.TopDirectoryOnly))
                    {
                        QuoteCategoryItem cat = new QuoteCategoryItem();
                        cat.Parent = this;
                        cat.Path = fileInfo.FullName;
                        // Cuts at the last dot, e.g. "love.qax" gives "love".
                        cat.Name = fileInfo.Name.Remove(fileInfo.Name.LastIndexOf('.'));
                        // Loaded here so the index is ready before any search or keyword request
                        // reaches the child.
                        cat.LoadIndexData();
                        lstResult.Add(cat);
                    }
                }
            }
            catch (Exception error)
            {
                // Any error is only written to debug output, and the children added before it are
                // still returned.
                System.Diagnostics.Debug.WriteLine(error.Message);
            }
            return lstResult;
        }


        public override ObservableCollection<ContentItem> BuildContentChildrenOverride()
        {
            List<ContentItem> lstContent = new List<ContentItem>();
            try
            {
                if (File.Exists(this.Path))
                {
                    // The context appends one QuoteItem per archive entry to lstContent, so the
                    // list order follows the enumeration order.
                    QuoteEnumerateContext enumC = new QuoteEnumerateContext(lstContent);
                    AexProcessor.Enumerate(this.Path, enumC);
                }
            }
            catch (Exception error)
            {
                System.Diagnostics.Debug.WriteLine(error.Message);
            }
            return new ObservableCollection<ContentItem>(lstContent);
        }

        private class QuoteEnumerateContext : AexProcessor.EnumerateContext
        {
            private List<ContentItem> m_content;

            public QuoteEnumerateContext(List<ContentItem> content)
            {
                if (content == null) throw new ArgumentNullException();

                this.m_content = content;
                GotData = new AexProcessor.EnumerateContext.DataHandler(QAXItemDataHandler);
            }

            private void QAXItemDataHandler(int id, byte[] data)
            {
                UnicodeEncoding encoder = new UnicodeEncoding();
                // Entries are decoded as UTF-16 little-endian; null data gives an empty quote.
                string str = data == null ? "" : encoder.GetString(data);

                QuoteItem item = new QuoteItem();
                item.Content = str;

                // Names come from the archive id, e.g. id 7 gives "quote_7".
                item.Name = "quote_" + Convert.ToString(id);

                m_content.Add(item);
            }
        }

        public override ObservableCollection<ContentItem> BuildSearchResultOverride()
        {
            // The keyword is lowercased before the query.
            string strSearch = this.SearchKeyword.ToLower();
            return GetItemsBySearch(strSearch);
        }
        #region IKeywordAnalyst Members
        /// <summary>
        /// Gets the supported keywords.
        /// </summary>
        public List<string> GetSupportedKeywords()
        {
            List<string> keywords = new List<string>();
            foreach (se_SearchKeywordEntry<se_SearchItemIntId> kw in this.m_SearchIndex)
            {
                keywords.Add(kw.Keyword);
            }
            // Tracks whether any child added keywords; only then is the merged list deduplicated.
            bool hadChildKeywords = false;
            foreach (CategoryItem item in this.CategoryChildren)
            {
                IKeywordAnalyst analyst = item as IKeywordAnalyst;
                if (analyst != null)
                {
                    List<string> kws = analyst.GetSupportedKeywords();
                    keywords.AddRange(kws);
                    hadChildKeywords |= kws.Count > 0;
                }
            }
            if (hadChildKeywords)
            {
                // Case-insensitive keys fold "Love" and "love" into one entry, and assigning to an
                // existing key keeps the spelling seen first.
                Dictionary<string, string> dict = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
                foreach (string kw in keywords)
                {
                    dict[kw] = kw;
                }
                keywords = new List<string>(dict.Keys);
            }
            return keywords;
        }

        #endregion
    }
}
