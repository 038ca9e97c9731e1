/*
 * Holds one keyword of the index and, for each item that contains it, an se_SearchItemEntry
 * listing the positions where it occurs. The keyword is stored lower-cased and compared
 * case-insensitively, and equality and hashing depend on the keyword text alone. As a result, a
 * freshly built entry such as new se_SearchKeywordEntry<T>("dog") finds the stored entry both in
 * the index's binary search and as a dictionary key in se_SearchResult. Save and Load write and
 * read the keyword, an item count and each item entry, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Welridex.SearchEngine
{
    /// Keywords and Indexing
    /// 

    public class se_SearchKeywordEntry<T> : IComparable<se_SearchKeywordEntry<T>>, IEquatable<se_SearchKeywordEntry<T>>, IEnumerable<se_SearchItemEntry<T>> 
        where T : se_ISearchItemId, IEquatable<T>, IComparable<T>, new()
    {
        //
        // Implementation
        //
        private string m_strKeyword = "";

        // A positional index of this keyword in each item that uses it
        // Each pos array entry associated with an itemId corresponds to a wordPos in that item.
        private Dictionary<T, se_SearchItemEntry<T>> m_Items = new Dictionary<T, se_SearchItemEntry<T>>();

        /// <summary>
        /// Leaves the keyword empty; the index loaders call Load on it straight after construction.
        /// </summary>
        public se_SearchKeywordEntry()
        {
        }

        public se_SearchKeywordEntry(string keyword)
        {
            m_strKeyword = keyword.ToLower();
        }

        //
        // Comparable interface
        //

        // Comparable implementation
        // this is gurgled up by the framework binary search.
        // Remember, the framework sorting actually takes the left side and checks it equals().
        // It may not specifically check for <,== or >, so that determines what the sort order needs to be
        public int CompareTo(se_SearchKeywordEntry<T> rhs)
        {
            return string.Compare(m_strKeyword, rhs.m_strKeyword, true);
        }

        public string Keyword
        {
            get { return m_strKeyword; }
            set { m_strKeyword = value.ToLower(); }
        }

        public bool IsEmpty
        {
            get { return m_Items.Count == 0; }
        }

        public int ItemCount
        {
            get { return m_Items.Count; }
        }

        // Comparable implementation
        // this is gurgled up by the framework binary search.
        // Remember, the framework sorting actually takes the left side and checks it equals().
        // It may not specifically check for <,== or >, so that determines what the sort order needs to be
        public bool Equals(se_SearchKeywordEntry<T> rhs)
        {
            return (CompareTo(rhs) == 0);
        }

        public override int GetHashCode()
        {
            // Hashes the stored lower-case keyword, so entries built from dog and DOG hash alike.
            return m_strKeyword.GetHashCode();
        }

        //
        // IEnumerable
        // enumerate over index items
        //
        public IEnumerator<se_SearchItemEntry<T>> GetEnumerator()
        {
            // Item entries come out in dictionary order, which is not guaranteed to follow item
            // ids.
            return m_Items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool IsAssociatedToItem(T itemId)
        {
            return m_Items.ContainsKey(itemId);
        }

        public se_SearchItemEntry<T> GetIndexItemEntry(T itemId)
        {
            se_SearchItemEntry<T> itemEntry = null;
            m_Items.TryGetValue(itemId, out itemEntry); // null if it doesn't exist
            return itemEntry;
        }

        public void AddItemTermPosition(T itemId, int iPosition)
        {
            se_SearchItemEntry<T> itemEntry = null;
            // The first position for an item creates its entry; later positions are appended to
            // it.
            if (!m_Items.TryGetValue(itemId, out itemEntry))
            {
                itemEntry = new se_SearchItemEntry<T>(itemId);
                m_Items.Add(itemEntry.Id, itemEntry);
            }
            itemEntry.AddTermPosition(iPosition);
        }

        public void RemoveItemAssociation(T itemId)
        {
            // Removing an absent id does nothing; the index deletes the whole keyword once IsEmpty
            // becomes true.
            m_Items.Remove(itemId);
        }

        public void Save(BinaryWriter writer)
        {
            // Save the Keyword Only (The index will sort itself again)
            writer.Write(Keyword);

            // Save indexer items for the keyword.
            int itemCount =  m_Items.Count;
            // The layout is the keyword string, an Int32 item count, then each item entry; Load
            // reads exactly this order.
            writer.Write(itemCount);
            foreach (se_SearchItemEntry<T> itemEntry in this)
            {
                itemEntry.Save(writer);
            }
        }

        public void Load(BinaryReader reader)
        {
            // Load the keyword Only (The index will sort itself again)
            Keyword = reader.ReadString();

            int itemCount = reader.ReadInt32();
            // Replaces any existing items. The keyword read above was lower-cased again by the
            // Keyword setter.
            m_Items = new Dictionary<T, se_SearchItemEntry<T>>(itemCount);
            while (itemCount-- > 0)
            {
                se_SearchItemEntry<T> itemEntry = new se_SearchItemEntry<T>();
                itemEntry.Load(reader);
                m_Items.Add(itemEntry.Id, itemEntry);
            }
        }

    }
}
