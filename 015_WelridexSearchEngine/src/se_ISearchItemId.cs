using System.IO;

namespace Welridex.SearchEngine
{
    // Due to the way generics work in .NET, we have to have a new() constructor.
    // to initialiue the type. Hence, an empty Constructor C;
    public interface se_ISearchItemId
    {
        /// <summary>
        /// Ids write themselves to a binary stream, and Load reads the format that Save writes.
        /// </summary>
        void Save(BinaryWriter writer);
        void Load(BinaryReader reader);
    }
}
