/*
 * Maps quote position types to text. Reading the indexer gives null for a position never set, and
 * setting it adds or replaces an entry. Positions therefore lists each position assigned so far,
 * including any assigned null.
 */
using System.Collections.Generic;
using System.Linq;
using MonetData.Enum;

namespace MonetData.Struct
{
    public class Quote
    {
        private Dictionary<QuotePositionType, string> m_sectionDic = new Dictionary<QuotePositionType, string>();

        public string this[QuotePositionType type]
        {
            get
            {
                if (!m_sectionDic.ContainsKey(type))
                    return null;
                else
                    return m_sectionDic[type];
            }
            set
            {
                m_sectionDic[type] = value;
            }
        }

        public QuotePositionType[] Positions
        {
            get
            {
                return m_sectionDic.Keys.ToArray();
            }
        }

        public bool CurrentPagePositionOnly { get; set; }
    }
}
