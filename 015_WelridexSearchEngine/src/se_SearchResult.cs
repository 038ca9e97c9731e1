/*
 * Holds the set of item ids matched by a search, with each id mapped to the keyword entries that
 * matched it and that keyword's per-item entry of word positions. Add fills it from keyword
 * entries, and Intersect and Union combine results into new ones. TrimToPhrase then narrows the
 * set: it parses quoted phrases from the search string and keeps only ids whose stored positions
 * hold the phrase words in consecutive order. Phrase checks look terms up only in these per-id
 * keyword maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Welridex.SearchEngine
{
    public class se_SearchResult<T_ID> : IEnumerable<T_ID> where T_ID : se_ISearchItemId, IEquatable<T_ID>, IComparable<T_ID>, new()
    {
        // Matched item ids and all the keyword entry which caused the match.
        private Dictionary<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>> m_Items = new Dictionary<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>>();

        #region Properties

        public int Count
        {
            get
            {
                return m_Items.Count;
            }
        }

        /// <summary>
        /// Returns a new list copy of the ids, so TrimToOrderedTerms can remove ids from m_Items
        /// while looping over this list.
        /// </summary>
        public List<T_ID> ItemIds
        {
            get
            {
                return new List<T_ID>(this);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return m_Items.Count == 0;
            }
        }

        #endregion

        #region Public Methods

        public IEnumerator<T_ID> GetEnumerator()
        {
            return m_Items.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Records every item the keyword entry lists, creating an id's keyword map the first time
        /// the id is seen. Adding a keyword entry equal to one already stored for the same id
        /// throws, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        public void Add(se_SearchKeywordEntry<T_ID> keywordEntry)
        {
            foreach (se_SearchItemEntry<T_ID> itemEntry in keywordEntry)
            {
                Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> itemEntries = null;
                if( m_Items.TryGetValue( itemEntry.Id, out itemEntries) == false )
                {
                    itemEntries = new Dictionary<se_SearchKeywordEntry<T_ID>,se_SearchItemEntry<T_ID>>();
                    m_Items.Add(itemEntry.Id, itemEntries);
                }
                itemEntries.Add( keywordEntry, itemEntry );
            }
        }

        /// <summary>
        /// Each quoted phrase filters the set in turn, so an id survives only if it contains every
        /// phrase. A search string with no quoted phrase leaves the result unchanged.
        /// </summary>
        public void TrimToPhrase(string strSearch)
        {
            if (IsEmpty)
                return;

            LinkedList<string[]> phraseTerms = se_SearchStringParser.ExtractPhraseTerms( strSearch );
            foreach (string[] phraseTerm in phraseTerms)
            {
                TrimToOrderedTerms(phraseTerm);
                if (IsEmpty)
                    break;
            }
        }

        public void TrimToOrderedTerms(string[] arrayOrderTerms)
        {
            foreach (T_ID itemId in ItemIds)
            {
                bool bContains = ContainsOrderedTerms(itemId, arrayOrderTerms);
                if (bContains == false)
                    m_Items.Remove(itemId);
            }
        }

        /// <summary>
        /// An empty term list passes. A single term passes if the first term has any position for
        /// the item, because the inner loop never runs and iCheckIndex is already 0.
        /// </summary>
        protected bool ContainsOrderedTerms(T_ID itemId, string[] arrayOrderedTerms)
        {
            // This is a bit of an obscure algorithm here.
            // The first term for the sorted terms must be 
            // found first. From each of its positions, we
            // check backwards from the last term whether every term
            // appears at its offset from the first term. Once all terms are
            // checked, we know that the phrase is in order as the search phrase.

            if (arrayOrderedTerms.Length == 0)
                return true;

            Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> itemEntries = null;
            if (m_Items.TryGetValue(itemId, out itemEntries) == false)
                return false;

            // Construct the key entry for the search term.
            string strStartSearchTerm = arrayOrderedTerms[0];

            // Find the item entry for the search term.
            se_SearchItemEntry<T_ID> firstItemEntry = null;
            // The lookup key is a new keyword entry built from the term, so it depends on keyword
            // entries comparing equal by their term.
            if( itemEntries.TryGetValue( new se_SearchKeywordEntry<T_ID>(strStartSearchTerm), out firstItemEntry) == false)
                return false;

            int iLastOrderIndex =  arrayOrderedTerms.Length-1;
            // Example: for terms {big, red, dog} with big at positions 4 and 9, start 4 checks dog
            // at 6 and then red at 5. If both hold, iCheckIndex reaches 0 and the method returns
            // true; otherwise it breaks and retries from 9.
            foreach( int iPositionIndex in firstItemEntry )
            {
                int iCheckIndex = iLastOrderIndex;
                for (; iCheckIndex > 0; --iCheckIndex )
                {
                    string strSequentialTerm = arrayOrderedTerms[iCheckIndex];
                    se_SearchItemEntry<T_ID> itemEntry = null;
                    // A later term with no entry for this item fails the whole check at once,
                    // since no start position could succeed.
                    if( itemEntries.TryGetValue( new se_SearchKeywordEntry<T_ID>(strSequentialTerm), out itemEntry) == false)
                        return false;

                    if( itemEntry.ContainsPosition( iPositionIndex+iCheckIndex) == false)
                        break;

                }

                // If we have gone all the way through the previous terms.
                if( iCheckIndex == 0 )
                    return true;

            }

            return false;
        }

        public static se_SearchResult<T_ID> Intersect(se_SearchResult<T_ID> setA, se_SearchResult<T_ID> setB)
        {
            se_SearchResult<T_ID> intersection = new se_SearchResult<T_ID>();

            // When both counts are equal, setB is iterated and setA is searched.
            se_SearchResult<T_ID> candidateSet = setA.Count < setB.Count ? setA : setB;
            se_SearchResult<T_ID> baseSet = setA.Count < setB.Count ? setB : setA;

            // We go through the smaller set and try to see if it
            // exists in the larger set.
            foreach (KeyValuePair<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>> idKeyItemEntryPair in candidateSet.m_Items)
            {
                Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> matchedItemEntry = null;
                if (baseSet.m_Items.TryGetValue(idKeyItemEntryPair.Key, out matchedItemEntry) == true)
                {
                    // Each shared id gets a new keyword map holding the candidate's entries plus
                    // any base entries for keywords it lacks, so a later phrase check sees terms
                    // from both sides. Neither input's maps are modified.
                    Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> netItemEntries = new Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>(idKeyItemEntryPair.Value);
                    foreach (KeyValuePair<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> keyItemPair in matchedItemEntry)
                    {
                        if (netItemEntries.ContainsKey(keyItemPair.Key) == false)
                        {
                            netItemEntries.Add(keyItemPair.Key, keyItemPair.Value);
                        }
                    }

                    intersection.m_Items.Add(idKeyItemEntryPair.Key, netItemEntries);
                }
            }
            return intersection;
        }

        public static se_SearchResult<T_ID> Union(se_SearchResult<T_ID> setA, se_SearchResult<T_ID> setB)
        {
            se_SearchResult<T_ID> union = new se_SearchResult<T_ID>();
            // Only the id map is copied. The keyword maps stay shared with setA until an id is
            // merged below.
            union.m_Items = new Dictionary<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>>(setA.m_Items);
            foreach (KeyValuePair<T_ID, Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>> idKeyItemPair in setB.m_Items)
            {
                // Ids in setB with a null map are skipped. Where setA lacks the id or holds null
                // for it, setB's map is used as it stands and stays shared with setB.
                if (idKeyItemPair.Value == null)
                    continue;

                if (union.m_Items.ContainsKey(idKeyItemPair.Key) == false || union.m_Items[idKeyItemPair.Key] == null)
                {
                    union.m_Items[idKeyItemPair.Key] = idKeyItemPair.Value;
                }
                else
                {
                    // setA's keyword map is copied first, so the union leaves setA unchanged.
                    union.m_Items[idKeyItemPair.Key] = new Dictionary<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>>(union.m_Items[idKeyItemPair.Key]);
                    foreach (KeyValuePair<se_SearchKeywordEntry<T_ID>, se_SearchItemEntry<T_ID>> keyItemEntryPair in idKeyItemPair.Value)
                    {
                        // For a keyword present in both maps, setB's item entry replaces setA's.
                        union.m_Items[idKeyItemPair.Key][keyItemEntryPair.Key] = keyItemEntryPair.Value;
                    }
                }
            }

            return union;
        }

        #endregion
    }
}
