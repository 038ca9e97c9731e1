/*
 * Holds the items matched by a query, mapping each item id to the keyword entries it matched and,
 * for each keyword, that item's positions. Add fills it from one keyword entry. Intersect and
 * Union combine results while keeping every matched keyword per item, so TrimToPhrase can later
 * check that quoted terms sit at consecutive positions and drop items where they do not. The item
 * ids form both the enumeration and the Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welridex.SearchEngine
{
    // encompasses results and associates into a bundle
    public class se_SearchResult<T_ID> : IEnumerable<T_ID>  where T_ID : se_ISearchItemId, IEquatable<T_ID>, IComparable<T_ID> , new()
    {
        // Id's to item entries.
        // The item entries are to a dictionary of ordered term positions against keyword entries
        // This complicates the code, but ensures we have a result, and in order.
        private Dictionary<T_ID, Dictionary<se_SearchKeywordEntry<T_ID> , se_SearchItemEntry<T_ID>>> m_Items = new Dictionary<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>>();

        public se_SearchResult()
        {
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public List<T_ID> ItemIds
        {
            // Returns a copy of the ids, so callers such as TrimToOrderedTerms can remove items
            // while iterating over it.
            get { return new List<T_ID>(this); }
        }

        public bool IsEmpty
        {
            get { return m_Items.Count == 0; }
        }

        public IEnumerator<T_ID> GetEnumerator()
        {
            return m_Items.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        //
        // Add (Trimming results based on ordered terms)
        //
        public void Add(se_SearchKeywordEntry<T_ID> keywordEntry)
        {
            // Each item of the keyword gets a map entry keyed by the keyword entry. A prefix
            // search that adds car and cart gives one item map holding both keyword entries.
            foreach (se_SearchItemEntry<T_ID> itemEntry in keywordEntry)
            {
                Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> keywords = null;
                if (!m_Items.TryGetValue(itemEntry.Id, out keywords))
                {
                    // create a new key entry
                    keywords = new Dictionary<se_SearchKeywordEntry<T_ID>,se_SearchItemEntry<T_ID>>();
                    m_Items.Add(itemEntry.Id, keywords);
                }
                // Associate the keyword entry with this itemEntry for this keyword via this unique itemId
                keywords.Add(keywordEntry, itemEntry);
            }
        }

        // Trim all with sequential order
        public void TrimToPhrase(string strSearch)
        {
            // only do something if search results exist
            if (IsEmpty)
                return;

            // Each array holds the terms of one quoted phrase in order. Every phrase must match,
            // and trimming stops early once no items remain.
            LinkedList<string[]> arrayQuotedSearches = se_SearchStringParser.ExtractPhraseTerms(strSearch);
            foreach (string[] strOrderedTerms in arrayQuotedSearches)
            {
                TrimToOrderedTerms(strOrderedTerms);
                if (IsEmpty)
                    break;
            }
        } 

        public void TrimToOrderedTerms(string[] arrayOrderTerms)
        {            
            // cheekily enough we can't iterate over the original items, so we make a copy which includes a key copy
            foreach (T_ID itemId in ItemIds)
            {
                // Items that fail the phrase check are removed in place, so the result only
                // shrinks.
                bool bContainsOrderedTerms = ContainsOrderedTerms(itemId, arrayOrderTerms);
                if (!bContainsOrderedTerms)
                {
                    m_Items.Remove(itemId);
                }
            }
        }

        /// <summary>
        /// An item passes if, for some position p of the first term, every later term at index k of
        /// the phrase is found at position p+k. Terms are looked up by exact keyword, so a prefix
        /// match stored under a different keyword does not count. Example: for the phrase big red
        /// dog, with big at 4, red at 5 and dog at 6, p=4 finds dog at 6 and red at 5, the loop
        /// ends with index 0, and the item is kept.
        /// </summary>
        protected bool ContainsOrderedTerms(T_ID itemId, string[] arrayOrderedTerms)
        {
            // An empty phrase keeps every item.
            if (arrayOrderedTerms.Length == 0)
                return true;

            Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> dicItem = null;
            if (!m_Items.TryGetValue(itemId, out dicItem))
            {
                // Item doesn't exist! BAIL!
                return false;
            }

            // Get first keyword out of our search, verifying we have a keyword container for it.
            string strSearchFirstTerm = arrayOrderedTerms[0];

            // lookup the item's entry
            se_SearchItemEntry<T_ID> itemEntry = null;
            if (!dicItem.TryGetValue(new se_SearchKeywordEntry<T_ID>(strSearchFirstTerm), out itemEntry))
            {
                // Searched keyword does't exist for this item!? BAIL !
                return false;
            }

            //
            // look in all the terms
            //
            int nTermCount = arrayOrderedTerms.Length - 1;
            // For a one-term phrase the inner loop never runs, so the item passes if the term has
            // any position.
            foreach (int iTermPos in itemEntry)
            {
                // iterate backwards since it's more likely that we'll get a missing item further on.
                // and likely to get one result!
                int index;
                for (index = nTermCount; index > 0; --index)
                {
                    string strSearchTerm = arrayOrderedTerms[index];

                    // see if the term we expect to find exists in the next sequential position
                    se_SearchItemEntry<T_ID> nextTermEntry = null;
                    // A later term that never occurs in the item ends the check at once, whatever
                    // other positions the first term has.
                    if (!dicItem.TryGetValue(new se_SearchKeywordEntry<T_ID>(strSearchTerm), out nextTermEntry))
                    {
                        // this keyword doesn't exist for this item - so it can't be ordered!
                        return false; // not ordered.
                    }

                    // if we missed this search term then it's sure not to be in this doc and sure to be in others (in phrase)
                    if (!nextTermEntry.ContainsPosition(iTermPos + index))
                    {
                        break;
                    }
                }

                // if we didn't miss any terms then it's an ordered phrase
                if (index == 0)
                    return true;
            }

            // No start position completed the phrase.
            return false;
        }


        //
        // Set operations
        //
        public static se_SearchResult<T_ID> Intersect(se_SearchResult<T_ID> setA, se_SearchResult<T_ID> setB)
        {
            // Iterates the smaller set and probes the larger one by id; when the counts are equal,
            // setB is iterated.
            se_SearchResult<T_ID> intersect = new se_SearchResult<T_ID>();
            se_SearchResult<T_ID> setInner = (setA.Count < setB.Count) ? setA : setB;
            se_SearchResult<T_ID> setOuter = (setA.Count < setB.Count) ? setB : setA;

            //
            // For the intersection, find matching terms and make it create all the 
            // combined key
            //

            foreach (KeyValuePair<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>> itemSource in setInner.m_Items)
            {
                Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> inKeywords = null;

                // see if the outer-result contains the inner result item id
                if (setOuter.m_Items.TryGetValue(itemSource.Key, out inKeywords))
                {
                    // Create a dictionary of the unique keywords that occur in both sets
                    Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> outKeywords = new Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>(itemSource.Value);
                    // The merged map keeps all keywords matched in either set, so phrase trimming
                    // later finds positions for every term of the query. Where both sets hold a
                    // keyword, the iterated set's entry is kept.
                    foreach (KeyValuePair<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> keywordSource in inKeywords)
                    {
                        if (!outKeywords.ContainsKey(keywordSource.Key))
                        {
                            outKeywords.Add(keywordSource.Key , keywordSource.Value);
                        }
                    }

                    // Add a copy of all dictionary entries to the new intersected result
                    intersect.m_Items.Add(itemSource.Key, outKeywords);
                }
            }

            return intersect;
        }

        // The union is identical except, we or not and, and we want all keywords 
        public static se_SearchResult<T_ID> Union(se_SearchResult<T_ID> setA, se_SearchResult<T_ID> setB)
        {
            // Starts with all of setA's items. The outer dictionary is new, and an item's keyword
            // map shared with setA is copied before setB's keywords are added to it.
            se_SearchResult<T_ID> union = new se_SearchResult<T_ID>();

            // take first set as a solitary set
            union.m_Items = new Dictionary<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>>(setA.m_Items);

            // loop through second set, adding unique relationships
            foreach (KeyValuePair<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>> itemSource in setB.m_Items)
            {
                // Items of setB whose keyword map is null are skipped.
                if (itemSource.Value != null)
                {
                    // An item new to the union takes setB's map whole. An existing item gets
                    // setB's keywords added, and where a keyword is in both, setB's item entry
                    // replaces the existing one.
                    if (!union.m_Items.ContainsKey(itemSource.Key) || union.m_Items[itemSource.Key] == null)
                    {
                        union.m_Items[itemSource.Key] = itemSource.Value;
                    }
                    else
                    {
                        union.m_Items[itemSource.Key] = new Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>(union.m_Items[itemSource.Key]);
                        // copy over any keywords that don't already exist
                        foreach (KeyValuePair<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> keywordSource in itemSource.Value)
                        {
                            union.m_Items[itemSource.Key][keywordSource.Key] = keywordSource.Value;
                        }
                    }
                }
            }

            return union;
        }
    }
}
