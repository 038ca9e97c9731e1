/*
 * Tests the image processor's library reading, image extraction and web downloads. It uses
 * libraries written in the test and an HTTP content service served from a temp folder. The
 * constructor creates the app, user and served folders, starts the service, and writes the
 * processor's settings to point at them before calling Start. Dispose stops the service and
 * restores the static thumNumPerDW that the download test changes. WriteLibrary and Zlib are
 * internal so ContentBrowserTests can build quote libraries with them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ESDImageProcessor;
using MonetData.Struct;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Stubs;
using Xunit;

namespace ReminderApp.Tests
{
    public class ImageLibraryTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "esd-" + Guid.NewGuid());
        readonly string app, user, served;
        /// <summary>
        /// 3000 bytes of a repeating 0 to 6 pattern, so the download test's size check can tell the
        /// packed length from the raw one.
        /// </summary>
        static readonly byte[] Rose = Enumerable.Range(0, 3000).Select(i => (byte)(i % 7)).ToArray();
        static readonly byte[] Tulip = Encoding.ASCII.GetBytes("tulip image bytes");
        readonly ESDContentServiceStub service;

        public ImageLibraryTests()
        {
            app = Path.Combine(root, "app");
            user = Path.Combine(root, "user");
            served = Path.Combine(root, "served");
            foreach (string dir in new[] { app, user, Path.Combine(served, "Graphics", "Flowers"), Path.Combine(served, "Layouts") })
                Directory.CreateDirectory(dir);
            service = new ESDContentServiceStub(served);
            Set("AppFolder", app);
            // The user folder is stored with a trailing backslash. Paths below add another, which
            // is why the bridge assert expects a doubled backslash.
            Set("UserFolder", user + "\\");
            Set("PrimaryWebServiceURL", service.Url);
            // The secondary URL lives on the same service under another path; it is the one left
            // answering when the download test spoils the primary URL.
            Set("SecondaryWebServiceURL", service.BaseUrl + "secondary/ESDWebService.asmx");
            // Start comes after the settings are written, as the extract test does again after
            // clearing AppFolder, so the processor picks up these folders and URLs.
            new ESDImgProcessor().Start();
        }

        public void Dispose()
        {
            service.Dispose();
            // thumNumPerDW is static and the download test sets it to 10 from the server, so it is
            // put back for later tests.
            ESDImgProcessor.thumNumPerDW = 25;
        }

        static void Set(string name, object value)
        {
            // Writes into the settings object that every processor in the process shares.
            ESDImageProcessor.Properties.Settings.Default[name] = value;
        }

        internal static byte[] Zlib(byte[] data)
        {
            // DeflaterOutputStream writes zlib-wrapped deflate data. Disposing it finishes the
            // stream and closes packed; MemoryStream.ToArray still works on a closed stream.
            MemoryStream packed = new MemoryStream();
            using (DeflaterOutputStream deflater = new DeflaterOutputStream(packed))
                deflater.Write(data, 0, data.Length);
            return packed.ToArray();
        }

        /// <summary>
        /// A library: header, then per image a 196 thumbnail record and an image record, then the
        /// image table, which ends the file.
        /// </summary>
        internal static string WriteLibrary(string file, params Tuple<string, byte[], byte[], ImageMode, int>[] images)
        {
            // Tuple items: Item1 name, Item2 thumbnail bytes, Item3 stored image bytes, Item4
            // mode, Item5 unpacked length.
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            // The header is zeros; only the image count and table offset fields are patched in at
            // the end.
            w.Write(new byte[ESDImgProcessor.fileHeaderSize]);
            List<uint[]> offsets = new List<uint[]>();
            foreach (var image in images)
            {
                uint thumb = (uint)body.Position;
                // The thumbnail record holds five uints, then the bytes. Its first value is 20
                // plus the thumbnail length, so a 3-byte thumbnail writes 23, 0, 3, 1, 0.
                w.Write((uint)(20 + image.Item2.Length)); w.Write(0u); w.Write((uint)image.Item2.Length); w.Write(1u); w.Write(0u);
                w.Write(image.Item2);
                uint data = (uint)body.Position;
                // The image record holds four ints, then the data. Its first value is 12 plus the
                // stored length, which counts the three ints after it and the data.
                w.Write(12 + image.Item3.Length); w.Write(0); w.Write((int)image.Item4); w.Write(image.Item5);
                w.Write(image.Item3);
                offsets.Add(new[] { thumb, data });
            }
            // The table starts right after the last record. Each entry is a 1-based index, a
            // 512-byte UTF-16 name, two zero uints, then the image offset and the thumbnail
            // offset.
            uint table = (uint)body.Position;
            for (int i = 0; i < images.Length; i++)
            {
                w.Write((uint)(i + 1));
                byte[] name = new byte[512];
                // A name longer than 256 UTF-16 characters makes CopyTo throw; shorter names leave
                // the rest of the 512 bytes zero.
                Encoding.Unicode.GetBytes(images[i].Item1).CopyTo(name, 0);
                w.Write(name);
                w.Write(0u); w.Write(0u); w.Write(offsets[i][1]); w.Write(offsets[i][0]);
            }
            // The image count goes at byte 20, and the table offset at byte 36, which is 16 + 5 *
            // 4.
            body.Position = 16 + 4;
            w.Write((uint)images.Length);
            body.Position = 16 + 5 * 4;
            w.Write(table);
            File.WriteAllBytes(file, body.ToArray());
            return file;
        }

        string Library()
        {
            // Rose is stored raw under a name that starts with a backslash and 012. Tulip is
            // stored zlib-packed.
            return WriteLibrary(Path.Combine(app, "Cards.lax"),
                Tuple.Create("\\012Rose.png", new byte[] { 1, 2, 3 }, Rose, ImageMode.ORG, Rose.Length),
                Tuple.Create("Tulip.png", new byte[] { 4, 5 }, Zlib(Tulip), ImageMode.ZLIB, Tulip.Length));
        }

        [Fact]
        public void ReadsImageTableAndThumbnails()
        {
            ESDImgProcessor processor = new ESDImgProcessor();
            string lax = Library();
            Assert.Equal(2, processor.GetImageCount(lax));
            // Indexes are 1-based. The returned name lacks the leading backslash, and an index
            // past the count gives an empty string.
            Assert.Equal("012Rose.png", processor.GetImageName(1, lax));
            Assert.Equal("", processor.GetImageName(3, lax));
            // A name lookup returns the 1-based index, or 0 when the name is absent.
            Assert.Equal(2, processor.GetImageIndexFromName("Tulip.png", lax));
            Assert.Equal(0, processor.GetImageIndexFromName("Lily.png", lax));
            // The name list drops both the extension and the 012 prefix.
            Assert.Equal(new[] { "Rose", "Tulip" }, processor.GetImageNameList(lax));
            Assert.Equal(new byte[] { 4, 5 }, processor.GetThumbnailDataFromLaxAex(lax, 2));
            // the content browser's reader takes the same thumbnail by size index (2 is the 196 size)
            Assert.Equal(new byte[] { 1, 2, 3 }, AexReader.AexProcessor.ExtractThumbnailData(lax, 1, 2));
            Assert.Equal(new byte[] { 4, 5 }, AexReader.AexProcessor.ExtractThumbnailData(lax, 2, 2));
            // Size index 0 gives null for this library.
            Assert.Null(AexReader.AexProcessor.ExtractThumbnailData(lax, 2, 0));
            // A missing library counts as zero images rather than throwing.
            Assert.Equal(0, processor.GetImageCount(Path.Combine(app, "Missing.lax")));

            // a thumbnail collection: count, then index, start and length per entry. The collection's
            // name comes from a Windows path (GetThumbnailCollectionFileName), which Mono's
            // path mapping turns to forward slashes, so the reading is called on a named file here.
            string collection = Path.Combine(user, "Cards_thumb0.dat");
            MemoryStream coll = new MemoryStream();
            BinaryWriter w = new BinaryWriter(coll);
            // The header is a ushort count, then per entry a ushort index, a uint start and a uint
            // length. That is 2 + 2 * 10 = 22 bytes, so index 2 reads bytes 22 to 23 and index 3
            // reads bytes 24 to 26, which are 7, 8, 9.
            w.Write((ushort)2);
            w.Write((ushort)2); w.Write(22u); w.Write(2u);
            w.Write((ushort)3); w.Write(24u); w.Write(3u);
            w.Write(new byte[] { 9, 9, 7, 8, 9 });
            File.WriteAllBytes(collection, coll.ToArray());
            // The private method is invoked by reflection with signature (string, int, int, ref
            // byte[]). Invoke writes the ref result back into args[3].
            object[] args = { collection, 3, 0, null };
            Assert.True((bool)typeof(ESDImgProcessor).GetMethod("LoadThumbImageLaxFile", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(string), typeof(int), typeof(int), typeof(byte[]).MakeByRefType() }, null).Invoke(processor, args));
            Assert.Equal(new byte[] { 7, 8, 9 }, args[3]);
        }

        [Fact]
        public void ExtractsPlainAndCompressedImages()
        {
            ESDImgProcessor processor = new ESDImgProcessor();
            string lax = Library();
            string rose = Path.Combine(root, "rose.png"), tulip = Path.Combine(root, "tulip.png");
            // Both modes come out byte-equal to the source: ORG is copied as is and ZLIB is
            // inflated.
            Assert.True(processor.ExtractImageFromLax(lax, 1, rose));
            Assert.True(processor.ExtractImageFromLax(lax, 2, tulip));
            Assert.Equal(Rose, File.ReadAllBytes(rose));
            Assert.Equal(Tulip, File.ReadAllBytes(tulip));

            // with no AppFolder set, a user-folder library is read from the program's folder
            Set("AppFolder", "");
            // Start runs again so the processor takes the now empty AppFolder.
            processor.Start();
            string name = "Cards-" + Guid.NewGuid().ToString("N") + ".lax";
            // The unique file name keeps runs from colliding, and finally removes the copy even
            // when the assert fails.
            File.Copy(lax, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
            try
            {
                // The file exists only in the program's folder, so success shows the fallback from
                // the user-folder path.
                Assert.True(processor.ExtractImageFromLax(user + "\\" + name, 2, tulip));
            }
            finally
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name));
            }
        }

        [Fact]
        public void DownloadsGraphicsThumbnailCountSizesAndContentFiles()
        {
            File.WriteAllBytes(Path.Combine(served, "Graphics", "Flowers", "Rose.png.zip"), Zlib(Rose));
            File.WriteAllBytes(Path.Combine(served, "Graphics", "Flowers", "Tulip.png"), Tulip);
            // The two bytes 10, 0 are what the count test expects to read as 10.
            File.WriteAllBytes(Path.Combine(served, "Layouts", "Cards_thumb0.dat"), new byte[] { 10, 0 });
            File.WriteAllText(Path.Combine(served, "Layouts", "Card1.xml"), "<layout>new</layout>");
            // With the primary URL on a port nothing answers, a true result must come from the
            // secondary URL set in the constructor. The primary then goes back to the service for
            // the rest of the test.
            ESDImgProcessor.pWebserviceURL = "http://localhost:1/ESDWebService.asmx";
            Assert.True(ESDDownloadProcessor.InitConnectionToServer());
            ESDImgProcessor.pWebserviceURL = service.Url;

            ManualResetEvent counted = new ManualResetEvent(false);
            // The count is fetched asynchronously and the event is set when it arrives; 10 seconds
            // is the limit.
            new ESDDownloadProcessor().GetThumbnailNumberFromServer(counted);
            Assert.True(counted.WaitOne(10000));
            Assert.Equal(10, ESDImgProcessor.thumNumPerDW);

            // a graphic not in its library nor in the user folder is fetched there
            ESDImgProcessor processor = new ESDImgProcessor();
            string graphic = string.Empty;
            // graphic is filled with the name that GetGraphicFromWeb then fetches into the user
            // folder. size receives the packed length sent, while the file on disk is the inflated
            // Rose.
            Assert.True(processor.ExtractImageFromAex(app + "\\Graphics\\Flowers\\Rose.png", 1, ref graphic));
            int size = 0;
            Assert.True(processor.GetGraphicFromWeb(graphic, ref size));
            Assert.Equal(Rose, File.ReadAllBytes(user + "\\" + graphic));
            Assert.Equal(Zlib(Rose).Length, size);

            // the layout and its graphics that are not here yet
            Dictionary<string, int> list = new Dictionary<string, int> { { "\\Graphics\\Flowers\\Rose.png", 0 }, { "\\Graphics\\Flowers\\Tulip.png", 0 } };
            // Rose was fetched above, so only Tulip and the 20-character layout text are counted.
            // The call removes Rose from the dictionary and adds the layout.
            Assert.Equal(20 + Tulip.Length, processor.GetLayoutAndGraphicSize(app + "\\Layouts\\Card1.xml", list));
            Assert.Equal(new[] { "\\Graphics\\Flowers\\Tulip.png", "\\Layouts\\Card1.xml" }, list.Keys.OrderBy(k => k));

            // a content file is replaced only when its hash differs from the server's
            string content = user + "\\Layouts\\Card1.xml";
            Directory.CreateDirectory(Path.Combine(user, "Layouts"));
            File.WriteAllText(content, "<layout>old</layout>");
            // The first call replaces the differing file and returns true. The second finds equal
            // hashes and returns false, and comparing a missing file also gives false.
            Assert.True(ESDContentTreeDownload.UpdateFileFromOnline(content));
            Assert.Equal("<layout>new</layout>", File.ReadAllText(content));
            Assert.False(ESDContentTreeDownload.UpdateFileFromOnline(content));
            Assert.False(ESDContentTreeDownload.CompareFileHash(user + "\\Layouts", "Missing.xml"));

            // data that does not inflate leaves no partial image behind
            Assert.False(new ESDDownloadProcessor().UnCompressData(user + "\\Graphics\\Bad.png", new byte[] { 1, 2, 3, 4 }));
            Assert.False(File.Exists(user + "\\Graphics\\Bad.png"));

            // the bridge fetches a library image's graphic and points its location at the library
            AEXLAXLocation tulip = new AEXLAXLocation { Path = app + "\\Graphics\\Flowers\\Tulip.png", Index = 2 };
            // The graphic lands under the user folder plus a second backslash. The location's Path
            // is rewritten to the folder's .aex library and its Name to the file stem.
            new ESDBridge().AexGraphicDownloadLoc(tulip);
            Assert.Equal(Tulip, File.ReadAllBytes(user + "\\\\Graphics\\Flowers\\Tulip.png"));
            Assert.Equal(new[] { app + "\\Graphics\\Flowers.aex", "Tulip" }, new[] { tulip.Path, tulip.Name });
            System.Collections.Specialized.StringCollection dragged = new System.Collections.Specialized.StringCollection();
            // A drag adds three strings: the library path, the index as text and the name.
            new ESDBridge().GraphicDragDrop(dragged, new[] { new AEXLAXLocation { Path = app + "\\Graphics\\Flowers\\Tulip.png", Index = 2 } });
            Assert.Equal(new[] { app + "\\Graphics\\Flowers.aex", "2", "Tulip" }, dragged.Cast<string>());
        }

        [Fact]
        public void ServerThatDoesNotAnswerGivesNothing()
        {
            // With neither URL answering, init fails, a download returns false and the size total
            // is 0.
            ESDImgProcessor.pWebserviceURL = "http://localhost:1/ESDWebService.asmx";
            ESDImgProcessor.sWebserviceURL = "http://localhost:2/ESDWebService.asmx";
            Assert.False(ESDDownloadProcessor.InitConnectionToServer());
            Assert.False(new ESDImgProcessor().GetGraphicFromWeb("\\Graphics\\Flowers\\Rose.png"));
            Assert.Equal(0, new ESDImgProcessor().GetGraphicSize(new Dictionary<string, int> { { "\\Graphics\\Flowers\\Rose.png", 0 } }));
        }
    }
}
