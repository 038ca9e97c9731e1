using System;
using System.Collections.Generic;
using System.IO;
using ESDImageProcessor;

namespace AexReader
{
    /// <summary>
    /// Reads the items of a library file (.aex, .lax, .qax) for the content browser, through the
    /// image library processor's table.
    /// </summary>
    public static class AexProcessor
    {
        /// <summary>
        /// Receives each entry of a library in turn.
        /// </summary>
        public class EnumerateContext
        {
            public delegate void DataHandler(int id, byte[] data);

            public DataHandler GotData;
        }

        /// <summary>
        /// The thumbnail of the given size index (0, 1 or 2) of the image at a 1-based index; null where
        /// none is embedded.
        /// </summary>
        public static byte[] ExtractThumbnailData(string path, int index, int sizeIndex)
        {
            ESDImgProcessor processor = new ESDImgProcessor();
            byte[] data = null;
            if (processor.GetImageCount(path) > 0)
                processor.GetDataFromLaxAexFile(path, ESDImgProcessor.IndexedFromZero(path) ? index - 1 : index, sizeIndex, ref data);
            return data;
        }

        public static List<string> GetImageNameList(string path)
        {
            return new ESDImgProcessor().GetImageNameList(path);
        }

        /// <summary>
        /// Hands each entry's id and data (inflated where stored compressed) to the context.
        /// </summary>
        public static void Enumerate(string path, EnumerateContext context)
        {
            ESDImgProcessor processor = new ESDImgProcessor();
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // quote libraries (.qax) share the image libraries' layout, which the processor
                // reads only under .aex and .lax names
                if (processor.GetImageCount(path) == 0)
                {
                    long tableStart = 0;
                    long count = processor.ExtractFileHeader(reader.ReadBytes(ESDImgProcessor.fileHeaderSize), reader.BaseStream.Length, ref tableStart);
                    if (count == 0 || processor.ExtractFileInfo(reader, tableStart, count, path) == 0)
                        return;
                }
                foreach (ImageTableInfo info in ESDImgProcessor.imgLibDict[path])
                {
                    byte[] data = null;
                    if (info.offsetImage > 0)
                    {
                        reader.BaseStream.Seek(info.offsetImage, SeekOrigin.Begin);
                        int length = reader.ReadInt32();
                        reader.ReadInt32();
                        int mode = reader.ReadInt32();
                        reader.ReadInt32();
                        data = reader.ReadBytes(length - 12);
                        if (mode == (int)ImageMode.ZLIB)
                        {
                            MemoryStream inflated = new MemoryStream();
                            processor.UnCompressData(inflated, data);
                            data = inflated.ToArray();
                        }
                    }
                    context.GotData((int)info.imageID, data);
                }
            }
        }
    }
}
