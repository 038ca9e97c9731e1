/*
 * Records, for one item id, the positions at which a single keyword occurs in that item's keyword
 * list, and writes or reads that record as the id followed by a count and the positions. Two
 * entries are equal when their ids are equal, whatever positions they hold, and enumerating an
 * entry yields its positions in stored order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Welridex.SearchEngine
{
    public class se_SearchItemEntry<T_ID>
        : IEquatable<se_SearchItemEntry<T_ID>>
        , IEnumerable<int>
        where T_ID : se_ISearchItemId, IEquatable<T_ID>, IComparable<T_ID>, new()
    {
        protected T_ID m_Id;
        protected List<int> m_TermPositions = new List<int>();

        public se_SearchItemEntry()
        {
            // The parameterless form creates a blank id so that Load has an object to read into.
            m_Id = new T_ID();
        }

        public se_SearchItemEntry(T_ID id)
        {
            m_Id = id;
        }

        #region Fundamentals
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
            m_TermPositions.Remove(iPosition);
        }

        public void ClearTermPositions()
        {
            m_TermPositions.Clear();
        }

        public int GetPositionIndex(int iPosition)
        {
            // List BinarySearch gives a usable index only while positions are stored in ascending
            // order; a missing position yields a negative number, which ContainsPosition treats as
            // absent.
            return m_TermPositions.BinarySearch(iPosition);
        }

        public bool ContainsPosition(int iPosition)
        {
            return GetPositionIndex(iPosition) >= 0;
        }

        #endregion

        #region Save/Load

        public void Save(BinaryWriter writer)
        {
            // Write the id first
            m_Id.Save(writer);

            // Write the term positions
            writer.Write(m_TermPositions.Count);

            foreach (int position in m_TermPositions)
            {
                writer.Write(position);
            }
        }


        public void Load(BinaryReader reader)
        {
            // Load the id first
            m_Id.Load(reader);

            // Load the term positions
            int cTermPositions = reader.ReadInt32();
            m_TermPositions = new List<int>(cTermPositions);

            // The count read from the stream decides how many integers follow; for example, 2
            // followed by 4 and 9 gives positions 4 and 9.
            while (cTermPositions-- > 0)
            {
                m_TermPositions.Add(reader.ReadInt32());
            }
        }

        #endregion


        #region IEquatable<se_SearchItemEntry> Members

        public bool Equals(se_SearchItemEntry<T_ID> rhs)
        {
            return rhs != null && m_Id.Equals(rhs.m_Id);
        }

        #endregion

        #region IEnumerable<int> Members

        public IEnumerator<int> GetEnumerator()
        {
            return m_TermPositions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
