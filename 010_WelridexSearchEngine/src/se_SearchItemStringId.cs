/*
 * Identifies an indexed item by a string, written to and read from a binary stream as a single
 * length-prefixed string. Comparison and equality ignore case, so ids that differ only in case
 * sort together and count as equal.
 */
using System;
using System.IO;

namespace Welridex.SearchEngine
{
    /// <summary>
    /// Represents an item based upon a string in a hash set
    /// </summary>
    public class se_SearchItemStringId : se_ISearchItemId,
        IEquatable<se_SearchItemStringId>, IComparable<se_SearchItemStringId>
    {
        private string m_Id = "";

        /// <summary>
        /// Required by the new() constraint, so item entries can create an id and then fill it
        /// through Load.
        /// </summary>
        public se_SearchItemStringId()
        {
        }

        public se_SearchItemStringId(string id)
        {
            m_Id = id;
        }

        public string Id
        {
            get { return m_Id; }
        }

        public void Save(BinaryWriter writer)
        {
            writer.Write(m_Id);
        }

        public void Load(BinaryReader reader)
        {
            m_Id = reader.ReadString();
        }

        //
        // Sorting
        //
        public int CompareTo(se_SearchItemStringId rhs)
        {
            return string.Compare(m_Id, rhs.m_Id, true);
        }

        public bool Equals(se_SearchItemStringId rhs)
        {
            return (string.Compare(m_Id,rhs.m_Id,true) == 0);
        }

        public override int GetHashCode()
        {
            // Hashes without case, as Equals compares, so ids that differ only in case find the
            // same dictionary entry.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(m_Id);
        }
    }
}
