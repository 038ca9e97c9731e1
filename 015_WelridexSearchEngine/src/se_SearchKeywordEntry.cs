/*
 * Holds one lowercased keyword together with a map from item id to the per-item record of where
 * that keyword occurs, plus two item id types, one string-based and one integer-based. Keyword
 * entries order and compare by keyword text alone, so a probe entry built from just a word can be
 * matched against stored entries in a sorted list. Saving writes the keyword, the item count and
 * then each item record, and loading reads the same layout back, replacing the item map. The id
 * types supply the equality, hashing and ordering the map needs, and write themselves as one
 * string or one 32-bit integer.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Welridex.SearchEngine
{
    public class se_SearchKeywordEntry<T>
        : IComparable<se_SearchKeywordEntry<T>>
        , IEquatable<se_SearchKeywordEntry<T>>
        , IEnumerable<se_SearchItemEntry<T>>
        where T : se_ISearchItemId, IEquatable<T>, IComparable<T>, new()
    {
        /// <summary>
        /// Starts empty; the parameterless constructor leaves it that way until Load sets it.
        /// </summary>
        private string m_strKeyword = "";
        /// <summary>
        /// Keyed by item id, so each item has at most one position record per keyword.
        /// </summary>
        private Dictionary<T, se_SearchItemEntry<T>> m_Items = new Dictionary<T, se_SearchItemEntry<T>>();

        #region Constructors

        public se_SearchKeywordEntry()
        {
        }

        public se_SearchKeywordEntry(string keyword)
        {
            // Lowercasing here and in the Keyword setter keeps every stored keyword in one case; a
            // null keyword throws.
            m_strKeyword = keyword.ToLower();
        }

        #endregion

        #region Comparison operations

        public int CompareTo(se_SearchKeywordEntry<T> rhs)
        {
            // Compares ignoring case, so an entry for "Apple" sorts and matches with one for
            // "apple".
            return string.Compare(m_strKeyword, rhs.m_strKeyword, true);
        }

        #endregion

        #region Properties

        public string Keyword
        {
            get { return m_strKeyword; }
            set
            {
                // Lower case
                m_strKeyword = value.ToLower();
            }
        }

        public bool IsEmpty
        {
            get { return m_Items.Count == 0; }
        }

        public int ItemCount
        {
            get { return m_Items.Count; }
        }

        #endregion

        #region IEquatable<se_SearchKeywordEntry> Members

        public bool Equals(se_SearchKeywordEntry<T> rhs)
        {
            // Equality looks only at the keyword: two entries with different item sets but the
            // same word are equal.
            return CompareTo(rhs) == 0;
        }

        /// <summary>
        /// Used for item lookups when storing keyword entries in dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            // Because every write path lowercases the keyword, hashing the stored string gives
            // equal entries the same hash.
            return m_strKeyword.GetHashCode();
        }

        #endregion

        #region Enumerator

        public IEnumerator<se_SearchItemEntry<T>> GetEnumerator()
        {
            // Yields the item records in dictionary order, which is also the order Save writes
            // them in.
            return m_Items.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Item operations

        public bool IsAssociatedToItem(T itemId)
        {
            return m_Items.ContainsKey(itemId);
        }

        public se_SearchItemEntry<T> GetIndexItemEntry(T itemId)
        {
            se_SearchItemEntry<T> entry = null;
            m_Items.TryGetValue(itemId, out entry);

            return entry;
        }

        public void AddItemTermPosition(T itemId, int iPosition)
        {
            // Get item
            se_SearchItemEntry<T> item = null;
            // Repeated calls for one id append to the same record; for example, adding positions 0
            // and 3 for item 7 leaves one record holding 0 and 3.
            if (!m_Items.TryGetValue(itemId, out item))
            {
                // Add new
                item = new se_SearchItemEntry<T>(itemId);
                m_Items.Add(item.Id, item);
            }

            // Add the position
            item.AddTermPosition(iPosition);
        }

        public void RemoveItemAssociation(T itemId)
        {
            // Removing an id that is not present does nothing.
            m_Items.Remove(itemId);
        }

        #endregion

        #region Save/Load
        public void Save(BinaryWriter writer)
        {
            // Write the keyword name
            writer.Write(Keyword);

            // Write the items count
            int cItems = m_Items.Count;
            writer.Write(cItems);

            // Write the items
            foreach (var item in this)
            {
                item.Save(writer);
            }
        }

        public void Load(BinaryReader reader)
        {
            // Goes through the setter, so a loaded keyword is lowercased again.
            Keyword = reader.ReadString();

            int cItems = reader.ReadInt32();
            m_Items = new Dictionary<T, se_SearchItemEntry<T>>(cItems);

            while (cItems-- > 0)
            {
                se_SearchItemEntry<T> item = new se_SearchItemEntry<T>();
                item.Load(reader);

                // Dictionary Add throws if the stream holds the same id twice, and the exception
                // leaves this entry with only the items read so far.
                m_Items.Add(item.Id, item);
            }
        }

        #endregion
    }

    public class se_SearchItemStringId : se_ISearchItemId, IEquatable<se_SearchItemStringId>, IComparable<se_SearchItemStringId>
    {
        private string m_Id = "";

        public se_SearchItemStringId()
        { }

        public se_SearchItemStringId(string id)
        {
            m_Id = id;
        }

        public string Id
        {
            get { return m_Id; }
        }

        public void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(m_Id);
        }

        public void Load(System.IO.BinaryReader reader)
        {
            m_Id = reader.ReadString();
        }

        #region IComparable Members

        public int CompareTo(se_SearchItemStringId rhs)
        {
            // Ids compare ignoring case, so "A1" and "a1" name the same item.
            return string.Compare(m_Id, rhs.m_Id, true);
        }

        #endregion

        #region IEquatable Members

        public bool Equals(se_SearchItemStringId rhs)
        {
            return string.Compare(m_Id, rhs.m_Id, true) == 0;
        }

        /// <summary>
        /// Hashes without case, as Equals compares, so ids that differ only in case find the same
        /// dictionary entry.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(m_Id);
        }

        #endregion
    }

    public class se_SearchItemIntId : se_ISearchItemId, IEquatable<se_SearchItemIntId>, IComparable<se_SearchItemIntId>
    {
        /// <summary>
        /// -1 is what a blank id holds until Load or the other constructor sets it.
        /// </summary>
        private int m_Id = -1;

        public se_SearchItemIntId()
        {
        }

        public se_SearchItemIntId(int id)
        {
            m_Id = id;
        }

        public int Id
        {
            get { return m_Id; }
        }

        public void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(m_Id);
        }

        public void Load(System.IO.BinaryReader reader)
        {
            m_Id = reader.ReadInt32();
        }

        #region IComparable Members

        /// <summary>
        /// Orders by id value; comparing rather than subtracting keeps ids far apart, such as
        /// int.MaxValue and -1, from overflowing.
        /// </summary>
        public int CompareTo(se_SearchItemIntId rhs)
        {
            return m_Id.CompareTo(rhs.m_Id);
        }

        #endregion

        #region IEquatable Members

        public bool Equals(se_SearchItemIntId rhs)
        {
            return m_Id == rhs.m_Id;
        }

        public override int GetHashCode()
        {
            return m_Id.GetHashCode();
        }

        #endregion
    }
}
