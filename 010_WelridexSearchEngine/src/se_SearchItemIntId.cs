/*
 * Identifies an indexed item by an integer, written and read as a four-byte Int32. Ids sort by
 * numeric value and are equal when their numbers match.
 */
using System;
using System.IO;

namespace Welridex.SearchEngine
{
    /// <summary>
    /// Represents an item based upon an integer in a hash set
    /// </summary>
    public class se_SearchItemIntId : se_ISearchItemId , 
        IEquatable<se_SearchItemIntId>, IComparable<se_SearchItemIntId>
    {
        /// <summary>
        /// Stays -1 until the constructor or Load sets it.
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

        public void Save(BinaryWriter writer)
        {
            writer.Write(m_Id);
        }

        public void Load(BinaryReader reader)
        {
            m_Id = reader.ReadInt32();
        }

        //
        // Sorting
        //
        public int CompareTo(se_SearchItemIntId rhs)
        {
            // Sorting and binary search use only the sign of the difference.
            return m_Id - rhs.m_Id;
        }

        public bool Equals(se_SearchItemIntId rhs)
        {
            return (m_Id == rhs.m_Id);
        }


        public override int GetHashCode()
        {
            return m_Id.GetHashCode();
        }
    }
}
