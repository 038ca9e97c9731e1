/*
 * Keeps a list of keyword entries sorted by case-insensitive keyword, where each entry maps item
 * ids to the word positions at which that keyword occurs, and answers searches against it. Add
 * keeps the list sorted by inserting each new keyword at its binary-search position, and each
 * lookup depends on that order to find every keyword that starts with a term. A search expression
 * is split on OR into branches of terms. Each branch is matched by intersecting the items of its
 * terms and then trimming them to quoted phrases, and the branch results are unioned. Save, Load
 * and LoadBinary share one gzip-compressed format: a count, then the entries.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Welridex.SearchEngine
{
    /// <summary>
    /// An Index of keywords & phrase association with items 
    /// Use the IndexGenerator to produce index
    /// </summary>
    public class se_SearchIndex<T_ID> : IEnumerable<se_SearchKeywordEntry<T_ID>> where T_ID : se_ISearchItemId, IEquatable<T_ID>, IComparable<T_ID>, new()
    {
        // Find item via keyword -> get a list of all id's, ordered by frequency of occurance in document, how many times the term exists
        // Phrases will be sets of keywords appended together in order

        protected List<se_SearchKeywordEntry<T_ID>> m_Index = new List<se_SearchKeywordEntry<T_ID>>();

        public se_SearchIndex()
        {
        }

        /// <summary>
        /// Enumerates the keyword entries in sorted keyword order.
        /// </summary>
        public IEnumerator<se_SearchKeywordEntry<T_ID>> GetEnumerator()
        {
            return m_Index.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // returns a list of up to, a maximum of nMostCommon number of most common keyword strings found across all items
        public string[] GetMostCommonKeywords(int nMostCommon)
        {
            // A zero or negative count throws; when the index holds fewer keywords than
            // nMostCommon, the result is just shorter.
            if (nMostCommon <= 0) throw new ArgumentOutOfRangeException();
            // commonKeywords stays sorted by ItemCount, highest first, and never holds more than
            // nMostCommon entries.
            List<se_SearchKeywordEntry<T_ID>> commonKeywords = new List<se_SearchKeywordEntry<T_ID>>(nMostCommon);

            foreach (se_SearchKeywordEntry<T_ID> keywordEntry in m_Index)
            {
                // insertion point in commonKeywords
                int i = 0,j=0,k=commonKeywords.Count;
                // Binary search over the range [j,k) for where this entry's ItemCount fits. An
                // equal count stops the search and places the entry just after the match. Example
                // with counts [5,3] and a new count of 4: 4<5 gives j=1 and i=1, then 4>3 gives
                // k=1, and the loop ends with i=1.
                while (j != k)
                {
                    if (keywordEntry.ItemCount > commonKeywords[i].ItemCount)
                    {
                        k = i;
                    }
                    else if (keywordEntry.ItemCount < commonKeywords[i].ItemCount)
                    {
                        j = i + 1;
                    }
                    else
                    {
                        ++i; break;
                    }
                    i = (j + k) / 2;
                }

                // A slot past the last place is dropped. With nMostCommon 2 and counts [5,3], a
                // count of 2 lands at i=2 and is skipped, while a count of 4 lands at i=1, pushes
                // out the 3 and gives [5,4].
                if (i < nMostCommon)
                {
                    if (commonKeywords.Count == nMostCommon)
                        commonKeywords.RemoveAt(nMostCommon-1); // remove the end-place as it's being replaced
                    commonKeywords.Insert(i, keywordEntry);
                }
            }

            // Convert the keyword-entries to strings
            string[] popularKeywords = new string[commonKeywords.Count];
            for (int i = 0; i < commonKeywords.Count; ++i)
            {
                // Only the keyword text is returned; the item counts used for ranking are
                // discarded.
                popularKeywords[i] = commonKeywords[i].Keyword;
            }

            return popularKeywords;
        }

        ///
        /// Query searching
        ///

        // Query the index with a standard search string
        public se_SearchResult<T_ID> QueryItemsMatchingSearchString(string strSearch)
        {
            //
            // Split the search in to terms using the delimits
            //
            string[] arraySearchTerms = se_SearchStringParser.ExtractTerms(strSearch);

            //
            // Query the index for each term
            // - The results are the intersection of all matches.
            //

            se_SearchResult<T_ID> matches = QueryItemsContainingTerms(arraySearchTerms);

            // Trim the matches down to the actual search phrase
            matches.TrimToPhrase(strSearch);

            // The result still maps each item to the keyword entries it matched, so it can be
            // combined further with Union or Intersect.
            return matches;
        }

        /// <summary>
        /// Queries the items by search expression.
        /// Search by providing one or more terms, with no quotation marks.
        /// The defualt search operation returns documents that contain all of the terms.
        /// When you search for multiple terms, the search engine performs an AND operation on the terms.
        /// For example, the expression NetBeans IDE Java editor returns documents that contain all four terms.
        /// </summary>
        /// <param name="searchExpression">Search expression.</param>
        public se_SearchResult<T_ID> QueryItemsBySearchExpression(string searchExpression)
        {
            // A blank or whitespace-only expression returns null rather than an empty result, so
            // callers must check for null.
            if (String.IsNullOrEmpty(searchExpression.Trim()))
                return null;

            // Parse the string to find all the pharses and Replace all the whitespaces between phrases quotation marks `'` character
            searchExpression = searchExpression.ToUpper();
            string localSearchExpression = searchExpression.Trim();

            // replace occurance of 'OR' with '[[OR]]' inside a phrase
            string[] phraseInQuote = localSearchExpression.Split(new string[] { "' '" }, StringSplitOptions.None);
            // Splitting on the space between two single-quoted phrases strips the quotes at each
            // join, so every piece gets its missing quote back: 'a b' 'c d' splits into 'a b and c
            // d', which become 'a b' and 'c d'.
            if (phraseInQuote.Length > 1)
            {
                for (int i = 0; i < phraseInQuote.Length; i++)
                {
                    if (i == 0)
                    {
                        phraseInQuote[i] = phraseInQuote[i] + "'";
                    }
                    else if (i == (phraseInQuote.Length - 1))
                    {
                        phraseInQuote[i] = "'" + phraseInQuote[i];
                    }
                    else
                    {
                        phraseInQuote[i] = "'" + phraseInQuote[i] + "'";
                    }
                }
            }
            foreach (string phrase in phraseInQuote)
            {
                // Turning OR into [[OR]] inside quoted phrases keeps the later split on the
                // separator from breaking a phrase such as 'BLACK OR WHITE'; the marker is turned
                // back into OR once the expression is split.
                if (phrase.StartsWith("'") && phrase.EndsWith("'") && phrase.Contains("OR"))
                {
                    string localPhraseInQuotes = phrase.Replace("OR", "[[OR]]");
                    localSearchExpression = localSearchExpression.Replace(phrase, localPhraseInQuotes);
                }
            }

            // Go through the double quotes
            phraseInQuote = Regex.Split(localSearchExpression, "(\"[^\"]+\")");
            // Because the Regex.Split pattern has a capture group, each double-quoted match comes
            // back as its own element, which can then be recognised by its first and last
            // characters.
            foreach (string phrase in phraseInQuote)
            {
                if (phrase.StartsWith("\"") && phrase.EndsWith("\"") && phrase.Contains("OR"))
                {
                    string localPhraseInQuotes = phrase.Replace("OR", "[[OR]]");
                    localSearchExpression = localSearchExpression.Replace(phrase, localPhraseInQuotes);
                }
            }

            // Sepparate each term using the delimiter 'OR'
            searchExpression = localSearchExpression.ToUpper();
            // Each piece between standalone OR words is one alternative. The expression is
            // upper-cased first, so a lower-case or also separates alternatives.
            string[] multiTerms = searchExpression.Split(new string[] { " OR " }, StringSplitOptions.None);

            // All the select terms will be saved in this list 
            //  - List 0 : sub tree of the query tree
            //  - List 1-N : item list to or
            List<List<string>> terms = new List<List<string>>();

            foreach (string mTerm in multiTerms)
            {
                string localTerm = mTerm;
                // Empty pieces add no branch.
                if (String.IsNullOrEmpty(localTerm))
                {
                    continue;
                }
                // Replace back if the OR was in a quote
                localTerm = localTerm.Replace("[[OR]]", "OR");

                // List of terms to and all not quoted terms
                List<string> listTermsToAnd = new List<string>();

                // get the terms for each OR terms
                string[] phraseOrTerms = Regex.Split(localTerm, "(\"[^\"]+\")");
                // Builds the AND terms of this alternative. Double-quoted and single-quoted
                // phrases stay whole with their quotes, and the remaining text is split on single
                // spaces, with empty tokens dropped.
                foreach (string phraseOrTerm in phraseOrTerms)
                {
                    // don't take any empty characters
                    if (String.IsNullOrEmpty(phraseOrTerm))
                    {
                        continue;
                    }
                    // if the search string was in quotes, add as is (we will split on ' 'later)
                    if (phraseOrTerm.StartsWith("\"") && phraseOrTerm.EndsWith("\""))
                    {
                        listTermsToAnd.Add(phraseOrTerm);
                    }
                    else
                    {
                        // Applies the same quote repair used on the whole expression, here to the
                        // unquoted text of this alternative.
                        string[] termPhrasesInQuote = phraseOrTerm.Split(new string[] { "' '" }, StringSplitOptions.None);
                        if (termPhrasesInQuote.Length > 1)
                        {
                            for (int i = 0; i < termPhrasesInQuote.Length; i++)
                            {
                                if (i == 0)
                                {
                                    termPhrasesInQuote[i] = termPhrasesInQuote[i] + "'";
                                }
                                else if (i == (termPhrasesInQuote.Length - 1))
                                {
                                    termPhrasesInQuote[i] = "'" + termPhrasesInQuote[i];
                                }
                                else
                                {
                                    termPhrasesInQuote[i] = "'" + termPhrasesInQuote[i] + "'";
                                }
                            }
                        }
                        foreach (string quotedPhrase in termPhrasesInQuote)
                        {
                            // don't take any empty characters
                            if (String.IsNullOrEmpty(quotedPhrase))
                            {
                                continue;
                            }
                            // if the search string was in quotes, add as is (we will split on ' ')
                            if (quotedPhrase.StartsWith("'") && quotedPhrase.EndsWith("'"))
                            {
                                listTermsToAnd.Add(quotedPhrase);
                            }
                            else
                            {
                                //Tokenise each term using whitespace as delimiter
                                string[] andTerms = quotedPhrase.Split(new char[] { ' ' });
                                foreach (string andTerm in andTerms)
                                {
                                    if (String.IsNullOrEmpty(andTerm))
                                    {
                                        continue;
                                    }
                                    listTermsToAnd.Add(andTerm);
                                }
                            }
                        }
                    }
                }

                // Add to a list of lists of terms to and all associated terms
                if (terms.Count == 0)
                {

                    // the first item can be appended to the to the root list
                    terms.Add(new List<string>(listTermsToAnd));

                }
                else
                {
                    // take the terms from each OR to split

                    // create a new branch
                    List<List<string>> branchList = new List<List<string>>();

                    // loop through and clone all branches, except the last leaf node (this doesn't matter who owns it - saves one insertion)
                    foreach (List<string> list in terms)
                    {
                        // OR binds only the last term before it and the first term after it. For A
                        // B OR C D the first branch is [A,B]. Cloning it without B and appending
                        // [C,D] gives [A,C,D]. The loop below appends D to the original to give
                        // [A,B,D]. So the query means A and (B or C) and D.
                        List<string> newList = new List<string>(list);
                        newList.RemoveAt(newList.Count - 1);          // remove the last leaf node - we are going to change it
                        newList.AddRange(listTermsToAnd);          // Add leafs in the new branches that follow that last node.
                        branchList.Add(newList);                      // Append the new branch to 'or' to the others branches
                    }

                    // loop through the originals and insert all these new terms (ignore the first as they are already there)
                    foreach (List<string> list in terms)
                    {
                        // add the list of separated search terms
                        for (int i = 1; i < listTermsToAnd.Count; i++)
                        {
                            // The first new term is skipped here, because in the existing branches
                            // its place is held by their own last term.
                            list.Add(listTermsToAnd[i]);	// insert into the main list
                        }
                    }

                    // add the new combinations so that they get processed
                    terms.AddRange(branchList);
                }
            }

            // All splitted nodes are merged in this final tree
            se_SearchResult<T_ID> finalTree = new se_SearchResult<T_ID>();

            // for each branch, add all terms.
            // Add it to itself, and, combine with the rest of the tree
            foreach (List<string> list in terms)
            {
                // build the search query in the index, with each term being an and
                string strAndTerms = null;
                // Terms are joined back with single spaces, and quoted phrases keep their quotes,
                // so the string passed on still carries the phrases that TrimToPhrase uses.
                foreach (string t in list)
                {
                    strAndTerms = strAndTerms == null ? t : strAndTerms + " " + t;
                }

                // Continue only if terms are available
                if (!String.IsNullOrEmpty(strAndTerms))
                {
                    // Get the result for that query
                    se_SearchResult<T_ID> matchTree = QueryItemsMatchingSearchString(strAndTerms);
                    // finalTree starts empty, so the first union just takes the first branch's
                    // matches. An item found by several branches appears once, with the keywords
                    // from all of them.
                    finalTree = se_SearchResult<T_ID>.Union(finalTree, matchTree);		// or with the rest of the tree.
                }
            }

            // When no branch matches, an empty result is returned, not null.
            return finalTree;
        }

        public se_SearchResult<T_ID> QueryItemsContainingTerms(string[] arraySearchTerms)
        {
            // Empty terms are skipped. The first non-empty term seeds the result, and each later
            // term narrows it through Intersect.
            bool bFirstTerm = true;
            se_SearchResult<T_ID> matches = null;

            for (int i = 0; i < arraySearchTerms.Length; ++i)
            {
                //
                // Match the term AND with the rest of the matches
                //

                string strTerm = arraySearchTerms[i];
                if (strTerm.Length >= 1)
                {
                    if (bFirstTerm)
                    {
                        matches = QueryItemsContainingTerm(strTerm);
                        bFirstTerm = false;
                    }
                    else
                    {
                        se_SearchResult<T_ID> intersect = QueryItemsContainingTerm(strTerm);
                        matches = se_SearchResult<T_ID>.Intersect(matches, intersect);
                    }

                    // Once nothing matches, later terms cannot add items, so their lookups are
                    // skipped.
                    if (matches.Count == 0)
                        break;
                }
            }

            // matches stays null only when the array is empty or every term is empty; an empty
            // result is returned in that case.
            if (matches == null)
                return new se_SearchResult<T_ID>();
            else
                return matches;
        }

        public se_SearchResult<T_ID> QueryItemsContainingTerm(string strSearchTerm)
        {
            se_SearchResult<T_ID> matches = new se_SearchResult<T_ID>();

            // The term acts as a prefix: every keyword found by FindKeywords is added, so car
            // matches both car and cart, and each is kept under its own keyword entry for the same
            // item.
            if (strSearchTerm.Length > 0)
            {
                LinkedList<se_SearchKeywordEntry<T_ID>> foundKeywords = FindKeywords(strSearchTerm);
                foreach (se_SearchKeywordEntry<T_ID> keyword in foundKeywords)
                {
                    matches.Add(keyword);
                }
            }

            return matches;
        }

        /// <summary>
        /// Returns the run of entries whose keyword starts with the lower-cased term. It
        /// binary-searches the first position at or after the term and scans forward from there,
        /// which works only because m_Index is sorted.
        /// </summary>
        protected LinkedList<se_SearchKeywordEntry<T_ID>> FindKeywords(string strSearchTerm)
        {
            LinkedList<se_SearchKeywordEntry<T_ID>> keywords = new LinkedList<se_SearchKeywordEntry<T_ID>>();

            string strKeyword = strSearchTerm.ToLower();
            se_SearchKeywordEntry<T_ID> keyDummy = new se_SearchKeywordEntry<T_ID>(strKeyword);

            // Let's assume it's not going to be found
            int index = m_Index.BinarySearch(keyDummy);
            if (index < 0)
            {
                // We missed, so it defines the start location of where to search from
                index = ~index;
            }

            int iDummy = 0;
            // Numeric terms also keep entries that contain the digits anywhere. The scan still
            // starts at the term's sorted position and stops at the first entry that neither
            // starts with nor contains the term: for 12 over 120, 3120, abc it returns 120 and
            // 3120.
            bool bKeywordIsNumeric = Int32.TryParse( strKeyword, out iDummy);
            while (index < m_Index.Count)
            {
                keyDummy = m_Index[index];
                // are we still looking for words that start with the keyword?
                if (!keyDummy.Keyword.StartsWith(strKeyword))
                {
                    // if the keyword is a number, then check it appears somewhere in the keywords, rather than just at the beginning.
                    if (!bKeywordIsNumeric || !keyDummy.Keyword.Contains(strKeyword))
                        break;
                }
                keywords.AddLast(keyDummy);
                ++index;
            }

            return keywords;
        }

        /// <summary>
        /// Runs the same prefix scan for several terms at once, without the numeric rule, and
        /// collects the matches into a dictionary keyed by keyword entry.
        /// </summary>
        protected Dictionary<se_SearchKeywordEntry<T_ID>,se_SearchKeywordEntry<T_ID>> FindKeywords(string[] arraySearchTerms)
        {
            Dictionary<se_SearchKeywordEntry<T_ID>,se_SearchKeywordEntry<T_ID>> keywords = new Dictionary<se_SearchKeywordEntry<T_ID>,se_SearchKeywordEntry<T_ID>>();

            foreach (string strSearchTerm in arraySearchTerms)
            {             
                string strKeyword = strSearchTerm.ToLower();
                se_SearchKeywordEntry<T_ID> keyDummy = new se_SearchKeywordEntry<T_ID>(strKeyword);
                int index = m_Index.BinarySearch(keyDummy);

                // Let's assume it's not going to be found
                if (index < 0)
                {
                    // We missed, so it defines the start location of where to search from
                    index = ~index;
                }

                while (index < m_Index.Count)
                {
                    keyDummy = m_Index[index];
                    // test if we've passed all words that start with the keyword?
                    if (!keyDummy.Keyword.StartsWith(strKeyword))
                        break;
                    // A keyword that an earlier term already matched is kept once.
                    keywords[keyDummy] = keyDummy;
                    ++index; // move on to the next index in the array
                }
            }

            return keywords;
        }

        /// <summary>
        /// Indexes one item's words in order. Only words of three or more characters are stored,
        /// and the position counter advances only for them, so positions count stored words: for
        /// the, an, big, dog the stored positions are the=0, big=1, dog=2.
        /// </summary>
        public void Add(T_ID itemId, string[] arrayKeywords)
        {
            int iIndexPosition = 0;
            foreach (string strKeyword in arrayKeywords)
            {
                if (strKeyword.Length >= 3)
                {
                    se_SearchKeywordEntry<T_ID> keyword = new se_SearchKeywordEntry<T_ID>(strKeyword);
                    // A found entry is reused, so all items that share a keyword hang off one
                    // entry. Otherwise the complement of the result is the insertion point that
                    // keeps m_Index sorted for later binary searches.
                    int index = m_Index.BinarySearch(keyword);
                    if (index >= 0)
                    {
                        keyword = m_Index[index];
                    }
                    else
                    {
                        index = ~index;
                        m_Index.Insert(index, keyword); // add the new keyword
                    }
                    // Within this call, positions are appended in increasing order, which the
                    // binary search in se_SearchItemEntry.ContainsPosition depends on.
                    keyword.AddItemTermPosition(itemId,iIndexPosition);
                    iIndexPosition++;
                }
            }
        }

        /// <summary>
        /// Remove any instances of the ItemId we have in this index
        /// </summary>
        /// <param name="itemId"></param>
        public void Remove(T_ID itemId)
        {
            // Walks backwards, so RemoveAt only shifts entries already visited. Every keyword is
            // visited, so the cost grows with the size of the index.
            for (int i=m_Index.Count-1; i>=0; --i)
            {
                se_SearchKeywordEntry<T_ID> keywordEntry = m_Index[i];
                keywordEntry.RemoveItemAssociation(itemId);
                // A keyword with no items left is deleted, so a later search never returns an
                // entry with nothing to match.
                if (keywordEntry.IsEmpty)
                {
                    // keyword no longer serves a purpose, so delete it
                    m_Index.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Replaces the list rather than emptying it. Load and LoadBinary call this on failure, so
        /// a bad file leaves an empty index instead of a partly read one.
        /// </summary>
        public void Clear()
        {
            m_Index = new List<se_SearchKeywordEntry<T_ID>>();
        }


        ///
        /// Serialization
        /// 

        // save the index to disk using gzip compression
        public void Save(string strFilepath)
        {
            try 
            {
                // Disposing the BinaryWriter closes the gzip stream and the file in turn, which
                // writes out the last compressed block.
                using (BinaryWriter w = new BinaryWriter(new GZipStream(new FileStream(strFilepath, FileMode.Create), CompressionMode.Compress)))
                {
                    int iCount = m_Index.Count;
                    // Layout inside the gzip stream: an Int32 keyword count, then each entry as
                    // written by se_SearchKeywordEntry.Save, in sorted order.
                    w.Write(iCount);
                    foreach (se_SearchKeywordEntry<T_ID> keyword in m_Index)
                    {
                        keyword.Save(w);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors such as an unwritable path are only written to the console; the method
                // returns normally either way.
                Console.WriteLine( "Index save failed: {0}\nReason:{1}", strFilepath, e.ToString());
                return;
            }
        }

        // load the index from a gzip compressed file on disk
        public void Load(string strFilepath)
        {
            try
            {
                // Entries are appended in file order without re-sorting, so binary searches stay
                // valid because Save wrote them from the sorted list.
                using (BinaryReader r = new BinaryReader(new GZipStream(new FileStream(strFilepath, FileMode.Open, FileAccess.Read), CompressionMode.Decompress)))
                {
                    int keywordCount = r.ReadInt32();
                    // The previous index is replaced as soon as the count has been read.
                    m_Index = new List<se_SearchKeywordEntry<T_ID>>(keywordCount);
                    for (int i = 0; i < keywordCount; ++i)
                    {
                        se_SearchKeywordEntry<T_ID> keyword = new se_SearchKeywordEntry<T_ID>();
                        keyword.Load(r);
                        m_Index.Add(keyword);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine( "Index load failed: {0}\nReason:{1}", strFilepath, e.ToString());
                // Any read error, including a truncated or non-gzip file, leaves the index empty.
                Clear();
                return;
            }
        }

        // Load the index from a byte buffer
        public void LoadBinary(byte[] indexData)
        {
            try
            {
                // Reads the same compressed format that Save writes, from a byte array instead of
                // a file.
                using (BinaryReader reader = new BinaryReader(new GZipStream(new MemoryStream(indexData), CompressionMode.Decompress)))
                {
                    LoadIndex(reader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine( "Index load failed: Reason:{0}", e.ToString());
                Clear();
                return ;
            }
        }

        // Load the index from a reader
        private void LoadIndex(BinaryReader reader)
        {
            // Reads the count, then that many entries, keeping the stored order just as Load does.
            int keywordCount = reader.ReadInt32();
            m_Index = new List<se_SearchKeywordEntry<T_ID>>(keywordCount);
            for (int i = 0; i < keywordCount; ++i)
            {
                se_SearchKeywordEntry<T_ID> keyword = new se_SearchKeywordEntry<T_ID>();
                keyword.Load(reader);
                m_Index.Add(keyword);
            }
        }
    }
}
