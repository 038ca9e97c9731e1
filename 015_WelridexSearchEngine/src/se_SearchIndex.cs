using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Welridex.SearchEngine
{
    /// <summary>
    /// Keyword index kept sorted by lower-case keyword, so binary search and prefix scans stay
    /// valid; every insert must keep that order.
    /// </summary>
    public class se_SearchIndex<T_ID>
      : IEnumerable<se_SearchKeywordEntry<T_ID>>
      where T_ID : se_ISearchItemId, IEquatable<T_ID>, IComparable<T_ID>, new()
    {
        // Storage
        protected List<se_SearchKeywordEntry<T_ID>> m_Index = new List<se_SearchKeywordEntry<T_ID>>();


        public se_SearchIndex()
        {
        }


        #region Enumerator

        public IEnumerator<se_SearchKeywordEntry<T_ID>> GetEnumerator()
        {
            return m_Index.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Returns up to nMostCommon keywords, ordered by how many items each is linked to, most
        /// first. Throws when nMostCommon is zero or negative.
        /// </summary>
        public string[] GetMostCommonKeywords(int nMostCommon)
        {
            if (!(nMostCommon > 0))
            {
                throw new ArgumentOutOfRangeException();
            }

            List<se_SearchKeywordEntry<T_ID>> listKeywordEntries = new List<se_SearchKeywordEntry<T_ID>>(nMostCommon);

            // Pass 1: Iterate over all keywords
            foreach (var keywordEntry in m_Index)
            {
                // Find position in the greatest count order
                int iPos = 0;
                int iLo = iPos;
                int iHi = listKeywordEntries.Count;
                // Binary search over the list, which holds counts in falling order; on an equal
                // count the new entry goes after the existing one, so earlier keywords win ties.
                while (iLo != iHi)
                {
                    if (keywordEntry.ItemCount > listKeywordEntries[iPos].ItemCount)
                    {
                        iHi = iPos; // search towards low
                    }
                    else if (keywordEntry.ItemCount < listKeywordEntries[iPos].ItemCount)
                    {
                        iLo = iPos + 1; // search towards high
                    }
                    else
                    {
                        ++iPos; // found it
                        break;
                    }

                    iPos = (iLo + iHi) / 2;
                }

                // A position past the limit means the entry ranks below every kept one; with a
                // limit of 3 and counts 9,7,5 kept, a count of 2 lands at 3 and is skipped.
                if (iPos >= nMostCommon)
                {
                    // Did not have enough elements to get here
                    continue;
                }

                // The list is full, so the lowest ranked entry is dropped to make room for the
                // insert.
                if (listKeywordEntries.Count == nMostCommon)
                {
                    listKeywordEntries.RemoveAt(nMostCommon - 1);
                }
                listKeywordEntries.Insert(iPos, keywordEntry);
            }

            // Convert to string[]
            string[] arrayKeywords = new string[listKeywordEntries.Count];
            for (int i = 0; i < listKeywordEntries.Count; ++i)
            {
                arrayKeywords[i] = listKeywordEntries[i].Keyword;
            }


            return arrayKeywords;
        }

        #endregion

        #region Query

        /// <summary>
        /// Matches items that contain every word as a prefix, then keeps only those whose positions
        /// hold the whole string as a phrase.
        /// </summary>
        public se_SearchResult<T_ID> QueryItemsMatchingSearchString(string strSearch)
        {
            // Get matching items
            se_SearchResult<T_ID> result = QueryItemsContainingTerms(se_SearchStringParser.ExtractTerms(strSearch));

            // Need to remove items that don't contain the exact search string
            result.TrimToPhrase(strSearch);

            return result;
        }


        /// <summary>
        /// Evaluates an expression with OR between groups and AND inside each group; returns null
        /// for an empty or blank expression.
        /// </summary>
        public se_SearchResult<T_ID> QueryItemsBySearchExpression(string searchExpression)
        {
            if (string.IsNullOrEmpty(searchExpression.Trim()))
                return null;

            // Make all keywords uppercase
            searchExpression = searchExpression.ToUpper();

            string markedExpression = searchExpression.Trim();

            // First we split the expression on single quoted parts so OR inside them can be marked as [[OR]]
            string[] sepExpr = Regex.Split(markedExpression, "' '");

            // Splitting on "' '" drops the quotes at each cut, so they are put back on each piece.
            if (sepExpr.Length > 1)
            {
                for (int i = 0; i < sepExpr.Length; i++)
                {
                    if (i == 0)
                        sepExpr[i] = sepExpr[i] + "'";
                    else if (i == sepExpr.Length - 1)
                        sepExpr[i] = "'" + sepExpr[i];
                    else
                        sepExpr[i] = "'" + sepExpr[i] + "'";
                }
            }


            foreach (var possibleORstring in sepExpr)
            {
                // Inside quotes, OR is marked as [[OR]] so the later split does not treat it as an
                // operator.
                if (possibleORstring.StartsWith("'") && possibleORstring.EndsWith("'") && possibleORstring.Contains("OR"))
                {
                    var replaceString = possibleORstring.Replace("OR", "[[OR]]");
                    markedExpression = markedExpression.Replace(possibleORstring, replaceString);
                }
            }

            sepExpr = Regex.Split(markedExpression, "(\"[^\"]+\")");
            foreach (var possibleORstring in sepExpr)
            {
                if (possibleORstring.StartsWith("\"") && possibleORstring.EndsWith("\"") && possibleORstring.Contains("OR"))
                {
                    var replaceString = possibleORstring.Replace("OR", "[[OR]]");
                    markedExpression = markedExpression.Replace(possibleORstring, replaceString);
                }
            }

            // Split the expression on the OR terms
            var termSplit = Regex.Split(markedExpression, " OR ");
            List<List<string>> searchPermutations = new List<List<string>>();
            foreach (var possibleTerms in termSplit)
            {
                string orExpression = possibleTerms;

                // Skips empty pieces, as when the expression starts or ends with OR.
                if (string.IsNullOrEmpty(orExpression))
                    continue;

                // Keep track of the terms we find
                orExpression = orExpression.Replace("[[OR]]", "OR");
                List<string> searchTerms = new List<string>();

                // Split the expression into quoted and non-quoted parts
                string[] parts = Regex.Split(orExpression, "(\"[^\"]+\")");

                // Go through the parts and split the non quoted parts into terms
                foreach (var part in parts)
                {
                    if (string.IsNullOrEmpty(part))
                        continue;

                    // Add the quoted part
                    if (part.StartsWith("\"") && part.EndsWith("\""))
                    {
                        searchTerms.Add(part);
                        continue;
                    }

                    // Split the part by ' '
                    var orParts = Regex.Split(part, "' '");

                    // Same quote repair as above, done for each non-double-quoted part.
                    if (orParts.Length > 1)
                    {
                        for (int i = 0; i < orParts.Length; i++)
                        {
                            if (i == 0)
                                orParts[i] = orParts[i] + "'";
                            else if (i == orParts.Length - 1)
                                orParts[i] = "'" + orParts[i];
                            else
                                orParts[i] = "'" + orParts[i] + "'";
                        }
                    }

                    // Add the splitted terms
                    foreach (var orPart in orParts)
                    {
                        if (string.IsNullOrEmpty(orPart))
                            continue;

                        // Quoted stuff can be added right away
                        if (orPart.StartsWith("'") && orPart.EndsWith("'"))
                        {
                            searchTerms.Add(orPart);
                            continue;
                        }

                        // Split by spaces
                        var terms = orPart.Split(new char[] { ' ' });

                        // Add non empty entries
                        foreach (var term in terms)
                        {
                            if (string.IsNullOrEmpty(term))
                                continue;

                            searchTerms.Add(term);
                        }
                    }
                }

                // If this is a normal AND search we can just add it to the searchPermutations
                if (searchPermutations.Count == 0)
                {
                    searchPermutations.Add(new List<string>(searchTerms));
                    continue;
                }

                // Other wise we need to apply cartesian product logic

                // Everything that has already been added, will add the last term to it
                List<List<string>> added = new List<List<string>>();
                foreach (var perm in searchPermutations)
                {
                    // Make a copy of perm because of the split
                    // between across permutations terms (OR)
                    var copyPerm = new List<string>(perm);

                    // Remove the last term
                    copyPerm.RemoveAt(copyPerm.Count - 1);
                    copyPerm.AddRange(searchTerms);
                    added.Add(copyPerm);
                }


                // The other permutation just gob's the terms applying them to
                // all existing permutations
                foreach (var perm in searchPermutations)
                {
                    for (int i = 1; i < searchTerms.Count; i++)
                    {
                        perm.Add(searchTerms[i]);
                    }
                }

                searchPermutations.AddRange(added);
            }

            // Go though the search string(s) and apply them to the index
            se_SearchResult<T_ID> matchingData = new se_SearchResult<T_ID>();
            foreach (var searchTerms in searchPermutations)
            {
                // Build a string of the search terms which are added together by AND
                string andExpression = null;
                foreach (var term in searchTerms)
                {
                    if (andExpression == null)
                        andExpression = term;
                    else
                        andExpression = andExpression + " " + term;
                }

                // Apply the search expression
                if (!string.IsNullOrEmpty(andExpression))
                {
                    var result = this.QueryItemsMatchingSearchString(andExpression);
                    // Results from each permutation are merged, which gives the OR.
                    matchingData = se_SearchResult<T_ID>.Union(matchingData, result);
                }
            }


            return matchingData;
        }

        /// <summary>
        /// ANDs the terms by intersecting their matches. Empty terms are skipped; an empty result
        /// comes back when no term remains or when any term matches nothing.
        /// </summary>
        public se_SearchResult<T_ID> QueryItemsContainingTerms(string[] arraySearchTerms)
        {
            se_SearchResult<T_ID> matchingData = null;

            bool isFirstTerm = true;
            for (int i = 0; i < arraySearchTerms.Length; ++i)
            {
                string currentSearchTerm = arraySearchTerms[i];

                if (currentSearchTerm.Length < 1)
                {
                    continue;
                }

                if (isFirstTerm)
                {
                    matchingData = QueryItemsContainingTerm(currentSearchTerm);
                    isFirstTerm = false;
                }
                else
                {
                    var currentMatchingData = QueryItemsContainingTerm(currentSearchTerm);
                    matchingData = se_SearchResult<T_ID>.Intersect(matchingData, currentMatchingData);
                }

                // Once an intersection is empty, later terms cannot add items, so the loop stops.
                if (matchingData.Count == 0)
                {
                    // No need to search any more, since we have already reached an empty result
                    break;
                }
            }

            return matchingData != null ? matchingData : new se_SearchResult<T_ID>();
        }

        public se_SearchResult<T_ID> QueryItemsContainingTerm(string strSearchTerm)
        {
            se_SearchResult<T_ID> matchingData = new se_SearchResult<T_ID>();

            if (strSearchTerm.Length > 0)
            {
                LinkedList<se_SearchKeywordEntry<T_ID>> foundKeywordEntries = FindKeywords(strSearchTerm);

                foreach (var keywordEntry in foundKeywordEntries)
                {
                    matchingData.Add(keywordEntry);
                }
            }

            return matchingData;
        }

        /// <summary>
        /// Returns every keyword that starts with the term, scanning from where the term would sort
        /// in.
        /// </summary>
        protected LinkedList<se_SearchKeywordEntry<T_ID>> FindKeywords(string strSearchTerm)
        {
            LinkedList<se_SearchKeywordEntry<T_ID>> foundKeywordEntries = new LinkedList<se_SearchKeywordEntry<T_ID>>();

            string strSearchTermLower = strSearchTerm.ToLower();

            se_SearchKeywordEntry<T_ID> fakeEntry = new se_SearchKeywordEntry<T_ID>(strSearchTermLower);

            // Search for first matching entry
            int iPos = m_Index.BinarySearch(fakeEntry);
            if (iPos < 0)
            {
                // Flip the bits to get the location where it was supposed to be found
                iPos = ~iPos;
            }

            // Check if the search term is a value
            int numericValue = 0;
            bool isNumber = int.TryParse(strSearchTermLower, out numericValue);


            // Get entries that start with the search term
            while (iPos < m_Index.Count)
            {
                se_SearchKeywordEntry<T_ID> keywordEntry = m_Index[iPos];

                if (!keywordEntry.Keyword.StartsWith(strSearchTermLower))
                {
                    // For numbers, a keyword that contains the digits but does not start with them
                    // is kept too, but the scan stops at the first keyword that contains neither.
                    if (!isNumber)
                        break;

                    if (!keywordEntry.Keyword.Contains(strSearchTermLower))
                        break;
                }

                foundKeywordEntries.AddLast(keywordEntry);

                ++iPos;
            }

            return foundKeywordEntries;
        }

        protected Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchKeywordEntry<T_ID>> FindKeywords(string[] arraySearchTerms)
        {
            Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchKeywordEntry<T_ID>> foundKeywordEntries =
                                                        new Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchKeywordEntry<T_ID>>();

            foreach (string strSearchTerm in arraySearchTerms)
            {
                string strSearchTermLower = strSearchTerm.ToLower();

                se_SearchKeywordEntry<T_ID> fakeEntry = new se_SearchKeywordEntry<T_ID>(strSearchTermLower);

                // Search for first matching entry
                int iPos = m_Index.BinarySearch(fakeEntry);
                if (iPos < 0)
                {
                    // Flip the bits to get the location where it was supposed to be found
                    iPos = ~iPos;
                }

                // Get entries that start with the search term
                while (iPos < m_Index.Count)
                {
                    se_SearchKeywordEntry<T_ID> keywordEntry = m_Index[iPos];

                    // Keywords are sorted, so the first keyword without the prefix ends the run.
                    if (!keywordEntry.Keyword.StartsWith(strSearchTermLower))
                    {
                        // Sorted, so one we get here there won't be any more
                        break;
                    }

                    // Two terms can reach the same keyword, for example a term and a longer term
                    // that starts with it; the keyword is kept once.
                    foundKeywordEntries[keywordEntry] = keywordEntry;

                    ++iPos;
                }
            }

            return foundKeywordEntries;
        }

        #endregion

        #region Editing

        /// <summary>
        /// Positions count only the accepted keywords, so they follow the order of the words that
        /// are indexed.
        /// </summary>
        public void Add(T_ID itemId, string[] arrayKeywords)
        {
            int iPosition = 0;
            foreach (string strKeyword in arrayKeywords)
            {
                // Ignore short keywords
                if (strKeyword.Length < 3)
                {
                    continue;
                }

                // Use a fake entry
                se_SearchKeywordEntry<T_ID> fakeEntry = new se_SearchKeywordEntry<T_ID>(strKeyword);

                // Find the entry
                int indexOfMatch = m_Index.BinarySearch(fakeEntry);
                if (indexOfMatch >= 0)
                {
                    // Found the entry already in the index, just retrieve the actual entry
                    fakeEntry = m_Index[indexOfMatch];
                }
                else
                {
                    // Didn't exist, insert it in the right place
                    indexOfMatch = ~indexOfMatch;
                    // Inserting at the complement of the BinarySearch result keeps m_Index sorted.
                    m_Index.Insert(indexOfMatch, fakeEntry);
                }

                // Associate the keyword with the item
                fakeEntry.AddItemTermPosition(itemId, iPosition);

                ++iPosition;
            }
        }

        public void Remove(T_ID itemId)
        {
            // Reverse iterations so we can safely remove at the end
            int iKeywordIndex = m_Index.Count - 1;
            while (iKeywordIndex >= 0)
            {
                // Unlink the item from each keyword entry
                se_SearchKeywordEntry<T_ID> keywordEntry = m_Index[iKeywordIndex];
                keywordEntry.RemoveItemAssociation(itemId);

                // If this is no more common then remove it from the index.
                if (keywordEntry.IsEmpty)
                {
                    m_Index.RemoveAt(iKeywordIndex);
                }

                --iKeywordIndex;
            }
        }

        public void Clear()
        {
            m_Index = new List<se_SearchKeywordEntry<T_ID>>();
        }

        #endregion

        #region Save/Load

        public void Save(string strFilepath)
        {
            // Save failures are written to the console and not thrown, so the caller is not told
            // when a write fails.
            try
            {
                // Open for both serialization and compression
                using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.Compression.GZipStream(new System.IO.FileStream(strFilepath, System.IO.FileMode.Create), System.IO.Compression.CompressionMode.Compress)))
                {
                    // Write the number of entries
                    int cEntries = m_Index.Count;
                    writer.Write(cEntries);

                    // Write each entry
                    foreach (se_SearchKeywordEntry<T_ID> keywordEntry in m_Index)
                    {
                        keywordEntry.Save(writer);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Index save failed: {0}\nReason:{1}", strFilepath, e.ToString());
            }
        }

        public void Load(string strFilepath)
        {
            try
            {
                // Open for both serialization and compression
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(
                    new System.IO.Compression.GZipStream(
                    new System.IO.FileStream(strFilepath, System.IO.FileMode.Open, System.IO.FileAccess.Read),
                        System.IO.Compression.CompressionMode.Decompress)))
                {
                    // Read the number of entries
                    int cEntries = reader.ReadInt32();
                    // The count read from the file is used as the capacity of the new list.
                    m_Index = new List<se_SearchKeywordEntry<T_ID>>(cEntries);

                    // Read each entry
                    for (int iEntry = 0; iEntry < cEntries; ++iEntry)
                    {
                        // Create and add new entry
                        se_SearchKeywordEntry<T_ID> keywordEntry = new se_SearchKeywordEntry<T_ID>();
                        keywordEntry.Load(reader);
                        m_Index.Add(keywordEntry);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Index load failed: {0}\nReason:{1}", strFilepath, e.ToString());
                // On any failure the index is cleared, so a partly read file never leaves half an
                // index behind.
                Clear();
            }
        }

        /// <summary>
        /// Reads the same gzip layout as Load, from a byte array instead of a file.
        /// </summary>
        public void LoadBinary(byte[] indexData)
        {
            try
            {
                using (System.IO.BinaryReader reader = new System.IO.BinaryReader(
                    new System.IO.Compression.GZipStream(
                    new System.IO.MemoryStream(indexData),
                        System.IO.Compression.CompressionMode.Decompress)))
                {
                    LoadIndex(reader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Index load failed: Reason:{0}", e.ToString());
                Clear();
            }
        }

        private void LoadIndex(System.IO.BinaryReader reader)
        {
            // Read the number of entries
            int cEntries = reader.ReadInt32();
            m_Index = new List<se_SearchKeywordEntry<T_ID>>(cEntries);

            // Read each entry
            for (int iEntry = 0; iEntry < cEntries; ++iEntry)
            {
                // Create and add new entry
                se_SearchKeywordEntry<T_ID> keywordEntry = new se_SearchKeywordEntry<T_ID>();
                keywordEntry.Load(reader);
                m_Index.Add(keywordEntry);
            }
        }

        #endregion
    }
}
