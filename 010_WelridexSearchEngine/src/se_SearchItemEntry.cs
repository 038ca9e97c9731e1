/*
 * Records, for one item and one keyword, the word positions where the keyword occurs in that item.
 * Positions are kept in the order they were added. GetPositionIndex and ContainsPosition
 * binary-search them, so they answer correctly only while the list is ascending, as the index's
 * Add produces it. Save and Load write and read the item id, then an Int32 count, then each
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welridex.SearchEngine
{
    // A class that represents a relationship between an indexed item and where terms occur in that item
    public class se_SearchItemEntry<T_ID> : 
        IEquatable<se_SearchItemEntry<T_ID>>,
        IEnumerable<int>
        where T_ID : se_ISearchItemId, IEquatable<T_ID>, IComparable<T_ID> , new()
    {
        protected T_ID m_Id;
        protected List<int> m_TermPositions = new List<int>();

        /// <summary>
        /// Creates a blank id through the new() constraint, so Load can fill it in place.
        /// </summary>
        public se_SearchItemEntry()
        {
            m_Id = new T_ID();
        }

        public se_SearchItemEntry(T_ID id)
        {
            m_Id = id;
        }

        public T_ID Id
        {
            get { return m_Id; }
        }

        public int NumberOfTermPositions
        {
            get { return m_TermPositions.Count; }
        }

        public int this[int index]
        {
            get { return m_TermPositions[index]; }
        }

        public void AddTermPosition(int iPosition)
        {
            m_TermPositions.Add(iPosition);
        }

        public void RemoveTermPosition(int iPosition)
        {
            // Removes only the first matching position, leaving the order of the rest unchanged.
            m_TermPositions.Remove(iPosition);
        }

        public void ClearTermPositions()
        {
            m_TermPositions.Clear();
        }

        public int GetPositionIndex(int iPosition)
        {
            // Returns the list index when the position is found, and a negative number otherwise.
            return m_TermPositions.BinarySearch(iPosition);
        }

        public bool ContainsPosition(int iPosition)
        {
            return GetPositionIndex(iPosition) >= 0 ;
        }

        public void Save(BinaryWriter writer)
        {
            m_Id.Save(writer);
            writer.Write(m_TermPositions.Count);
            foreach (int pos in m_TermPositions)
            {
                writer.Write(pos);
            }
        }

        /// <summary>
        /// Reads the id first, then the count and positions, mirroring Save; the old positions are
        /// replaced.
        /// </summary>
        public void Load(BinaryReader reader)
        {
            m_Id.Load(reader);
            int termCount = reader.ReadInt32();
            m_TermPositions = new List<int>(termCount);
            while (termCount-- > 0)
            {
                m_TermPositions.Add(reader.ReadInt32());
            }
        }

        public bool Equals(se_SearchItemEntry<T_ID> rhs)
        {
            // Equality looks only at the item id, not at the positions.
            return rhs != null && m_Id.Equals(rhs.m_Id);
        }


        public IEnumerator<int> GetEnumerator()
        {
            return m_TermPositions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
