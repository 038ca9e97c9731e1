/*
 * Lets a search item's identifier write and read itself in binary.
 */
using System.IO;

namespace Welridex.SearchEngine
{
    public interface se_ISearchItemId
    {
        void Save(BinaryWriter writer);
        void Load(BinaryReader reader);
    }
}
