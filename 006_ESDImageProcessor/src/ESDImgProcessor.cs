/*
 * Reads the image tables of .lax, .aex and XML index files, serves packed thumbnails and full
 * images from them, and falls back to files in the user folder or to web downloads when the data
 * is not packed locally. Parsed tables are cached per path in the static imgLibDict and thumbnail
 * collection indexes in thumLibDict, both created lazily under locks, so every instance shares
 * them. Thumbnail requests first try packed data or a local thumbnail collection file; on a miss
 * they start a capped number of background download threads, tracked in downloadQueueList or
 * downloadQueue2List, or push the caller's callback to the front of simpleList.
 * UpdateThumbnailThread drains simpleList every 200 ms once StartUpdateThumbnailThread has run.
 * Paths are moved between appFolder and userFolder by plain string replacement, so those static
 * fields need values before these methods run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Threading;
using System.Linq;
using Welridex;
using System.Drawing;
using System.Drawing.Imaging;

namespace ESDImageProcessor
{
    public partial class ESDImgProcessor
    {
        /// <summary>
        /// Parameterless callback a caller hands to GetThumbnailData; it is queued in simpleList
        /// and invoked later by UpdateThumbnailThread, or handed to a download thread through
        /// downloadQueue2List.
        /// </summary>
        public delegate void DoImageUpdateCallback();

        /// <summary>
        /// Result of GetDataFromLaxAexFile and GetDataFromLocalFolder, telling where thumbnail
        /// bytes came from; None means nothing was loaded.
        /// </summary>
        public enum ImageLocation : int
        {
            None = 0,
            LaxAex = 1,
            UserFolder = 2,
        }

        /// <summary>
        /// Bytes read from the start of a .lax or .aex file: a 16-byte block followed by eight
        /// 32-bit header values, 16 + 8 × 4 = 48.
        /// </summary>
        public const int fileHeaderSize = 48;
        /// <summary>
        /// Bytes per image table entry: a 4-byte ID, a 512-byte UTF-16 name, then four 32-bit
        /// offsets, 4 + 512 + 16 = 532.
        /// </summary>
        public const int fileInfoBlockSize = 532;
        /// <summary>
        /// Guards lazy creation of imgLibDict and thumLibDict, the filling of thumLibDict, the
        /// start of download threads and GetLocalGraphicThumbnail's image work; all of these share
        /// this one lock, so they wait on each other.
        /// </summary>
        public static object imgLibLock = new object();
        /// <summary>
        /// Held by GeneratedThumbFromFile while it writes a scaled thumbnail file, so two threads
        /// do not both create the same file.
        /// </summary>
        public static object fileWriteObject = new object();
        /// <summary>
        /// Parsed image table for each file path, keyed by the exact path string passed in; created
        /// on the first GetImageCount call and shared by all instances. Files whose read produced
        /// no entries are never added.
        /// </summary>
        public static Dictionary<string, List<ImageTableInfo>> imgLibDict = null;

        public static string ConfigRoot = string.Empty;
        public static string localUserFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Installation root; paths under it become user-folder paths by replacing this prefix with
        /// userFolder, and several public methods apply the reverse replacement to incoming paths.
        /// </summary>
        public static string appFolder = string.Empty;
        /// <summary>
        /// Per-user data root where downloaded graphics, thumbnail collections and cached thumb
        /// files are written; IsInUserFolder checks write targets against it.
        /// </summary>
        public static string userFolder = string.Empty;
        /// <summary>
        /// Prefix put in front of relative graphic paths read from templates;
        /// GetThumbnailDataFromLaxAex uses a case-insensitive match on it to choose between .aex
        /// and .lax.
        /// </summary>
        public static string graphicFolder = string.Empty;
        public static string lgGraphicFolder = string.Empty;
        public static int productID = 0;
        public static string productLine = string.Empty;
        /// <summary>
        /// Joined with xPhotoPathLink by '|' in CheckGraphicSize, forming one XPath union that
        /// selects the template nodes naming graphics.
        /// </summary>
        public static string xPathLink = string.Empty;
        public static string xPhotoPathLink = string.Empty;
        /// <summary>
        /// Compared case-insensitively with file extensions to tell template files from graphics;
        /// GetGraphicFromWeb compares it both with and without its leading dot.
        /// </summary>
        public static string templateExtension = string.Empty;
        /// <summary>
        /// Extensions without dots, tried in order by CheckGraphicOnLocal when a graphic path has
        /// none.
        /// </summary>
        public static string[] fileTypes = null;
        public static string[] zipfileTypes = null;
        public static string pWebserviceURL = string.Empty;
        public static string sWebserviceURL = string.Empty;
        /// <summary>
        /// Index of each thumbnail collection file (entry index, start offset and length), keyed by
        /// full path; created lazily in LoadThumbImageLaxFile.
        /// </summary>
        public static Dictionary<string, List<ThumbnailInfo>> thumLibDict = null;
        public const string dImageFolder = "DownloadImage";
        public const string dImageName = "Download.jpg";
        /// <summary>
        /// Collection files that the event-based GetThumbnailData overloads started a download
        /// thread for, mapped to the event passed to that thread; its size caps how many such
        /// threads start (2 or 5).
        /// </summary>
        public static Dictionary<string, ManualResetEvent> downloadQueueList = new Dictionary<string, ManualResetEvent>();
        /// <summary>
        /// Collection files that the callback-based overload started a download thread for, mapped
        /// to the callback passed to that thread; a new thread starts only while it holds fewer
        /// than 3 entries.
        /// </summary>
        public static Dictionary<string, ESDImgProcessor.DoImageUpdateCallback> downloadQueue2List = new Dictionary<string, ESDImgProcessor.DoImageUpdateCallback>();
        /// <summary>
        /// Thumbnails per collection file: image index / 25 picks the file, so indexes 0–24 share
        /// _thumb0.dat and 25–49 share _thumb1.dat.
        /// </summary>
        public static int thumNumPerDW = 25;
        /// <summary>
        /// Callbacks waiting for UpdateThumbnailThread, newest at index 0; the insert logic keeps
        /// it at 501 entries at most, and every change to it takes lock(simpleList).
        /// </summary>
        public static List<ESDImgProcessor.DoImageUpdateCallback> simpleList = new List<DoImageUpdateCallback>(1000);

        /// <summary>
        /// Callback from the latest GetThumbnailData call on this instance, which the queueing code
        /// then pushes to simpleList.
        /// </summary>
        protected DoImageUpdateCallback _imageUpdateCallback = null;
        #region public methods
        /// <summary>
        /// Returns the number of entries for a .lax, .aex or .xml file, reading and caching the
        /// file the first time and answering from imgLibDict after that; 0 when the file is
        /// missing, unreadable or empty.
        /// </summary>
        public long GetImageCount(string laxPath)
        {
            long nImgCount = 0;
            // read from file
            if (imgLibDict == null)
            {
                // Double-checked creation: the outer test skips the lock once the dictionary
                // exists, and the inner one stops two threads that both saw null from each
                // creating one.
                lock (imgLibLock)
                {
                    if (imgLibDict == null)
                    {
                        imgLibDict = new Dictionary<string, List<ImageTableInfo>>();
                    }
                }
            }
            // Uncached path: ReadDataFromLax parses the file and stores its entries when there are
            // any; a file that yields none is not stored, so each call reads it again.
            if (!imgLibDict.ContainsKey(laxPath))
            {
                nImgCount = ReadDataFromLax(laxPath);
            }
            else if (imgLibDict[laxPath] != null)
            {
                // For a cached list the count is its length, not the count recorded in the file.
                nImgCount = imgLibDict[laxPath].Count;
            }
            return nImgCount;
        }

        /// <summary>
        /// Returns the stored name, extension kept, of the entry at 1-based nIndex, or an empty
        /// string when nIndex is beyond the count.
        /// </summary>
        public string GetImageName(int nIndex, string laxPath)
        {
            // nIndex: start from 1
            string name = string.Empty;
            // Also makes sure the table is loaded so the indexer below can find it.
            long nTotal = GetImageCount(laxPath);
            if (nTotal >= nIndex)
            {
                // nIndex 1 maps to list position 0.
                name = imgLibDict[laxPath][nIndex - 1].orgImageName;
            }
            return name;
        }

        /// <summary>
        /// Returns the 1-based position of the first entry whose name matches exactly, with case, or 0
        /// when none matches.
        /// </summary>
        public int GetImageIndexFromName(string imageName, string filePath)
        {
            int nImgIdx = 0;

            if (imgLibDict == null || !imgLibDict.ContainsKey(filePath))
            {
                // Loads the table on first use; its count is not needed because the loop below
                // reads the cached list.
                GetImageCount(filePath);
            }
            List<ImageTableInfo> imglist = imgLibDict[filePath];

            foreach (ImageTableInfo imgInfo in imglist)
            {
                ++nImgIdx;
                if (imgInfo.orgImageName == imageName)
                {
                    return nImgIdx;
                }
            }
            return 0;
        }

        /// <summary>
        /// Lists every entry's display name in table order for the given file; an empty list when
        /// nothing was read.
        /// </summary>
        public List<string> GetImageNameList(string filePath)
        {
            List<string> nameList = new List<string>();
            long imageCount = GetImageCount(filePath);
            if (imgLibDict != null && imageCount > 0)
            {
                foreach (ImageTableInfo imgInfo in imgLibDict[filePath])
                {
                    // Display names drop the extension and any leading digits.
                    nameList.Add(GetImageDisplayName(imgInfo.orgImageName));
                }
            }
            return nameList;
        }

        /// <summary>
        /// Strips the last extension and then any leading digits, e.g. "012Cat.png" → "012Cat" →
        /// "Cat". A name made only of digits makes IsDigit throw once index reaches the end; the
        /// catch reports it and the extension-free name is returned.
        /// </summary>
        private string GetImageDisplayName(string imageName)
        {
            try
            {
                int nPos = imageName.LastIndexOf('.');
                if (-1 != nPos)
                {
                    imageName = imageName.Remove(nPos);
                }

                int index = 0;
                while (Char.IsDigit(imageName, index))
                {
                    ++index;
                }

                imageName = imageName.Substring(index);
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("GetImageDisplayName Exception:" + ex.ToString());
            }
            return imageName;
        }

        /// <summary>
        /// Parses the entry table of filePath into imgLibDict and returns the entry count. The
        /// branch is chosen by substring, not by extension: a path containing ".aex" or ".lax" is
        /// read as binary, otherwise one containing ".xml" is read as XML, and anything else yields
        /// 0. Errors are reported through CSReportError rather than thrown.
        /// </summary>
        private long ReadDataFromLax(string filePath)
        {
            long nImgCnt = 0;

            long infoCnt = 0;
            //get total image count and image table start offset
            long imageTableStart = 0;

            if (File.Exists(filePath))
            {
                if (filePath.Contains(".aex") || filePath.Contains(".lax"))
                {
                    FileStream fStream = null;
                    BinaryReader bReader = null;
                    try
                    {
                        // Opened with FileShare.Read so other readers of the same file are not
                        // blocked.
                        fStream = new FileStream(
                            filePath,
                            FileMode.Open,
                            FileAccess.Read,
                            FileShare.Read);

                        bReader = new BinaryReader(fStream);

                        long fLen = fStream.Length;

                        Byte[] fileHeader = new Byte[ESDImgProcessor.fileHeaderSize];
                        // The 48-byte header gives the entry count and the table start;
                        // ExtractFileHeader checks them against the file length.
                        bReader.Read(fileHeader, 0, ESDImgProcessor.fileHeaderSize);

                        infoCnt = ExtractFileHeader(fileHeader, fLen, ref imageTableStart);
                        // A count of 0, from a header that does not fit the file, leaves nothing
                        // cached.
                        if (infoCnt > 0)
                        {
                            nImgCnt = ExtractFileInfo(bReader, imageTableStart, infoCnt, filePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError("ReadDataFromLax Exception:" + ex.ToString());
                    }
                    finally
                    {
                        if (bReader != null)
                        {
                            bReader.Close();
                        }
                        if (fStream != null)
                        {
                            fStream.Close();
                        }
                    }
                }
                else if (filePath.Contains(".xml"))
                {
                    try
                    {
                        // XML index: a graphics root with a count attribute and graphic children
                        // carrying id and name attributes.
                        XmlDocument xDoc = new XmlDocument();
                        using (XmlTextReader xTReader = new XmlTextReader(filePath))
                        {
                            xTReader.WhitespaceHandling = WhitespaceHandling.None;
                            // With XmlResolver null, no external entities or DTDs are fetched
                            // while the document loads.
                            xTReader.XmlResolver = null;
                            xDoc.Load(xTReader);
                        }

                        XmlNode xNode = xDoc.SelectSingleNode("graphics");
                        // The returned count is the root's count attribute, not the number of
                        // graphic nodes read below.
                        nImgCnt = Convert.ToInt32(xNode.Attributes["count"].Value);
                        XmlNodeList xNodeList = xDoc.SelectNodes("graphics/graphic");
                        if (xNodeList.Count > 0)
                        {
                            List<ImageTableInfo> listInfos = new List<ImageTableInfo>();
                            foreach (XmlNode xmlNode in xNodeList)
                            {
                                ImageTableInfo imgInfo = new ImageTableInfo();
                                imgInfo.imageID = Convert.ToUInt32(xmlNode.Attributes["id"].Value);
                                imgInfo.orgImageName = xmlNode.Attributes["name"].Value;
                                // XML entries have no packed data, so every offset is 0, which the
                                // thumbnail readers treat as absent.
                                imgInfo.offset64 = 0;
                                imgInfo.offset128 = 0;
                                imgInfo.offsetImage = 0;
                                imgInfo.offset196 = 0;
                                listInfos.Add(imgInfo);
                            }

                            // Locks the dictionary object itself, the same object ExtractFileInfo
                            // locks, so their Add calls do not overlap.
                            if (!imgLibDict.ContainsKey(filePath))
                            {
                                lock (imgLibDict)
                                {
                                    imgLibDict.Add(filePath, listInfos);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError("ReadDataFromLax Exception:" + ex.ToString());
                    }
                }
            }
            return nImgCnt;
        }

        /// <summary>
        /// Reads count fixed-size 532-byte entries starting at imageTableStart and caches the list
        /// under filePath unless another thread cached one first. Returns the number of entries
        /// read even when the cached list came from another thread.
        /// </summary>
        internal long ExtractFileInfo(BinaryReader bReader, long imageTableStart, long count, string filePath)
        {
            //Image Table
            bReader.BaseStream.Seek(imageTableStart, SeekOrigin.Begin);
            List<ImageTableInfo> listInfos = new List<ImageTableInfo>();
            // Example: count 3 with table start 1000 reads bytes 1000–2595 as three blocks.
            for (int i = 0; i < count; ++i)
            {
                int offset = 0;
                ImageTableInfo imgInfo = new ImageTableInfo();
                //read Image table information, image property
                // name Size is 512
                Byte[] FileInfoBlock = new Byte[fileInfoBlockSize];
                bReader.Read(FileInfoBlock, 0, fileInfoBlockSize);
                imgInfo.imageID = BitConverter.ToUInt32(FileInfoBlock, offset);
                offset += 4;

                UnicodeEncoding encd = new UnicodeEncoding();
                // Bytes 4–515 hold the name in UTF-16 little-endian, 256 characters at most; the
                // text ends at the first NUL, and leading backslashes are trimmed off.
                string name = encd.GetString(FileInfoBlock, 4, 512);
                int nullPos = name.IndexOf('\0');
                name = name.Substring(0, nullPos);
                imgInfo.orgImageName = name.TrimStart('\\');
                offset += 512;

                // An offset equal to the table start or past the end of the file is stored as 0;
                // readers only seek to offsets above 0, so such an entry counts as having no data
                // of that kind.
                imgInfo.offset64 = BitConverter.ToUInt32(FileInfoBlock, offset);
                if ((imgInfo.offset64 == imageTableStart) || (imgInfo.offset64 > bReader.BaseStream.Length))
                {
                    imgInfo.offset64 = 0;
                }
                offset += 4;

                imgInfo.offset128 = BitConverter.ToUInt32(FileInfoBlock, offset);
                if ((imgInfo.offset128 == imageTableStart) || (imgInfo.offset128 > bReader.BaseStream.Length))
                {
                    imgInfo.offset128 = 0;
                }
                offset += 4;

                imgInfo.offsetImage = BitConverter.ToUInt32(FileInfoBlock, offset);
                if ((imgInfo.offsetImage == imageTableStart) ||(imgInfo.offsetImage > bReader.BaseStream.Length))
                {
                    imgInfo.offsetImage = 0;
                }
                offset += 4;

                imgInfo.offset196 = BitConverter.ToUInt32(FileInfoBlock, offset);
                if ((imgInfo.offset196 == imageTableStart) || (imgInfo.offset196 > bReader.BaseStream.Length))
                {
                    imgInfo.offset196 = 0;
                }
                offset += 4;

                listInfos.Add(imgInfo);
            }

            // Checking before the lock skips locking when the path is already cached; the re-check
            // inside closes the gap where another thread added it in between.
            if (listInfos.Count > 0 && !imgLibDict.ContainsKey(filePath))
            {
                lock (imgLibDict)
                {
                    // re-check; 
                    if (!imgLibDict.ContainsKey(filePath))
                    {
                        imgLibDict.Add(filePath, listInfos);
                    }
                }
            }

            return listInfos.Count;
        }

        /// <summary>
        /// Splits the 48-byte header into its leading 16-byte block and eight 32-bit values; value
        /// 1 is the entry count and value 5 the table offset, returned through imageTableStart.
        /// Returns the count that fits the file length.
        /// </summary>
        internal long ExtractFileHeader(byte[] fHeader, long fLength, ref long imageTableStart)
        {
            Byte[] cFingerPrint = new Byte[16];
            UInt32[] Headers = new UInt32[8];
            int offset = 0;
            Array.Copy(fHeader, offset, cFingerPrint, 0, 16);
            offset += 16;
            for (int i = 0; i < 8; ++i)
            {
                Headers[i] = BitConverter.ToUInt32(fHeader, offset);
                offset += 4;
            }

            long nCount = Headers[1];
            // Consistency test: entries × 532 + table start must equal the file length. Example:
            // table start 48 with 3 entries needs a 1644-byte file.
            if ((long)((uint)fileInfoBlockSize * Headers[1] + Headers[5]) != fLength)
            {
                // On a mismatch the count is derived from the space after the header and becomes 0
                // unless it divides evenly: 1644 bytes gives (1644 − 48) / 532 = 3, while 1700
                // bytes gives 0.
                int countFromLength = ((int)fLength - fileHeaderSize) / fileInfoBlockSize;
                if (countFromLength * fileInfoBlockSize != fLength - fileHeaderSize)
                {
                    countFromLength = 0;
                }
                nCount = countFromLength;
            }

            // Taken from the header even when the count came from the file length.
            imageTableStart = Headers[5];
            return nCount;
        }


        /// <summary>
        /// Downloads the thumbnail collection file for nImageInx when it is neither on disk nor
        /// queued, stores it, decompressing when the download reports zip, then reads that
        /// thumbnail from it. Any exception is swallowed and null is returned.
        /// </summary>
        public byte[] DownloadThumbnailData(string imagePath, int nImageInx, int nThumbsize)
        {
            byte[] data = null;
            try
            {
                string thumbCollectFile = GetThumbnailCollectionFileName(imagePath, nImageInx);
                if (!File.Exists(thumbCollectFile) && !downloadQueueList.ContainsKey(thumbCollectFile))
                {
                    // The server path is the collection file's path with the userFolder prefix
                    // removed.
                    string value = thumbCollectFile.Replace(ESDImgProcessor.userFolder, "");
                    string fileType = string.Empty;
                    bool isZip = false;
                    ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();
                    byte[] imageData = downloadProcessor.DownloadImageFromWeb(value, ref fileType, ref isZip, ESDImgProcessor.productID);
                    if (imageData != null)
                    {
                        // Checked again after the download in case the file appeared in the
                        // meantime.
                        if (!File.Exists(thumbCollectFile))
                        {
                            if (isZip)
                            {
                                downloadProcessor.UnCompressData(thumbCollectFile, imageData);
                            }
                            else
                            {
                                downloadProcessor.SaveImageDataToFile(thumbCollectFile, imageData);
                            }
                        }
                    }

                    LoadThumbImageLaxFile(thumbCollectFile, nImageInx, nThumbsize,ref data);
                }
            }
            catch (Exception)
            {
            }
            return data;
        }
        /// <summary>
        /// Serves a thumbnail for image nImageInx, first from packed .lax/.aex data, then from the
        /// local thumbnail collection file. On a miss it sets isUpdatingRequired and either starts
        /// a download thread, while fewer than 2 are queued, handing back that thread's event in
        /// updateEvent, or queues imageUpdateCallback in simpleList; data is null then.
        /// </summary>
        public byte[] GetThumbnailData(string imagePath, int nImageInx, int nThumbsize,ref bool isUpdatingRequired, ref ManualResetEvent updateEvent, DoImageUpdateCallback imageUpdateCallback)
        {
            byte[] data = null;
            // Incoming user-folder paths are turned back into installation paths, because the
            // packed-file lookup and the collection name are built from appFolder paths.
            if (imagePath.ToLower().Contains(userFolder.ToLower()))
            {
                imagePath = imagePath.Replace(userFolder, appFolder);
            }
            // Paths containing "bonus graphics", in any case, skip packed data and go straight to
            // the collection file.
            if (!imagePath.ToLower().Contains("bonus graphics"))
            {
                if ((data = GetThumbnailDataFromLaxAex(imagePath, nImageInx)) != null)
                {
                    return data;
                }
            }

            _imageUpdateCallback = imageUpdateCallback;
            string thumbCollectFile = GetThumbnailCollectionFileName(imagePath, nImageInx);
            if (!LoadThumbImageLaxFile(thumbCollectFile, nImageInx, nThumbsize, ref data))
            {
                bool isExtraImage = false;
                isUpdatingRequired = true;
                
                // Double-checked under imgLibLock so that only one thread starts a download per
                // collection file.
                if (!downloadQueueList.ContainsKey(thumbCollectFile))
                {
                    lock (imgLibLock)
                    {
                        if (!downloadQueueList.ContainsKey(thumbCollectFile))
                        {
                            // At most 2 downloads at a time through this overload; beyond that the
                            // request is marked extra and only the callback is queued.
                            if (downloadQueueList.Count < 2)
                            {
                                ManualResetEvent tmpEvent = new ManualResetEvent(false);
                                downloadQueueList.Add(thumbCollectFile, tmpEvent);
                                ESDDownloadThumbnail threadObj = new ESDDownloadThumbnail(thumbCollectFile, tmpEvent);
                                // A background thread does not keep the process alive;
                                // ESDDownloadThumbnail receives the file name and the event stored
                                // in the queue.
                                Thread thumbThread = new Thread(new ThreadStart(threadObj.DownloadImageThread));
                                thumbThread.IsBackground = true;
                                thumbThread.Start();
                            }
                            else
                            {
                                isExtraImage = true;
                            }
                        }
                    }
                }

                if (!isExtraImage)
                {
                    try
                    {
                        // Hands back the queued event; if the entry is missing when read, the
                        // indexer throws KeyNotFoundException and the callback is queued instead.
                        updateEvent = downloadQueueList[thumbCollectFile];

                    }
                    catch (Exception)
                    {
                        lock (simpleList)
                        {
                            // Move-to-front: a callback already queued is taken out and
                            // re-inserted at 0; otherwise, past 500 entries the oldest one at the
                            // end is dropped first. Either way the list stays at 501 at most, e.g.
                            // 501 → drop → 500 → insert → 501.
                            if (simpleList.Contains(_imageUpdateCallback))
                            {
                                simpleList.Remove(_imageUpdateCallback);
                            }
                            else if (simpleList.Count > 500)
                            {
                                simpleList.RemoveAt(simpleList.Count - 1);
                            }
                            simpleList.Insert(0, _imageUpdateCallback);
                        }
                    }
                }
                else
                {
                    lock (simpleList)
                    {
                        if (simpleList.Contains(_imageUpdateCallback))
                        {
                            simpleList.Remove(_imageUpdateCallback);
                        }
                        else if (simpleList.Count > 500)
                        {
                            simpleList.RemoveAt(simpleList.Count - 1);
                        }
                        simpleList.Insert(0, _imageUpdateCallback);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Callback-only variant: the same packed and collection lookups, without the path
        /// conversion and the "bonus graphics" rule, but downloads are tracked in
        /// downloadQueue2List, at most 3 start, and the callback goes to DownloadImageThread2. A
        /// file already queued, or a request beyond the limit, puts the callback on simpleList
        /// instead.
        /// </summary>
        public byte[] GetThumbnailData(string imagePath, int nImageInx, int nThumbsize, ref bool isUpdatingRequired, DoImageUpdateCallback imageUpdateCallback)
        {
            byte[] data = null;
            if ((data = GetThumbnailDataFromLaxAex(imagePath, nImageInx)) != null)
            {
                return data;
            }
            _imageUpdateCallback = imageUpdateCallback;
            string thumbCollectFile = GetThumbnailCollectionFileName(imagePath, nImageInx);
            if (!LoadThumbImageLaxFile(thumbCollectFile, nImageInx, nThumbsize, ref data))
            {
                bool isExtraImage = false;
                isUpdatingRequired = true;

                if (!downloadQueue2List.ContainsKey(thumbCollectFile))
                {
                    lock (imgLibLock)
                    {
                        if (!downloadQueue2List.ContainsKey(thumbCollectFile))
                        {
                            if (downloadQueue2List.Count < 3)
                            {
                                ManualResetEvent tmpEvent = new ManualResetEvent(false);
                                downloadQueue2List.Add(thumbCollectFile, _imageUpdateCallback);
                                ESDDownloadThumbnail threadObj = new ESDDownloadThumbnail(thumbCollectFile, _imageUpdateCallback);
                                Thread thumbThread = new Thread(new ThreadStart(threadObj.DownloadImageThread2));
                                thumbThread.IsBackground = true;
                                thumbThread.Start();
                            }
                            else
                            {
                                isExtraImage = true;
                            }
                        }
                    }
                }
                else
                {
                    // Already being downloaded: the callback is queued rather than a second thread
                    // started.
                    isExtraImage = true;
                }

                if (isExtraImage)
                {
                    lock (simpleList)
                    {
                        if (simpleList.Contains(_imageUpdateCallback))
                        {
                            simpleList.Remove(_imageUpdateCallback);
                        }
                        else if (simpleList.Count > 500)
                        {
                            simpleList.RemoveAt(simpleList.Count - 1);
                        }
                        simpleList.Insert(0, _imageUpdateCallback);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Event-only variant: skips packed data and reads only the collection file. On a miss it
        /// starts up to 5 downloads through downloadQueueList and returns the thread's event;
        /// beyond the limit, or when the entry cannot be read, it returns an event that is already
        /// set, so a caller waiting on it continues at once.
        /// </summary>
        public byte[] GetThumbnailData(string imagePath, int nImageInx, int nThumbsize, ref bool isUpdatingRequired, ref ManualResetEvent updateEvent)
        {
            byte[] data = null;
            string thumbCollectFile = GetThumbnailCollectionFileName(imagePath, nImageInx);
            if (!LoadThumbImageLaxFile(thumbCollectFile, nImageInx, nThumbsize, ref data))
            {
                bool isExtraImage = false;
                isUpdatingRequired = true;
                if (!downloadQueueList.ContainsKey(thumbCollectFile))
                {
                    lock (imgLibLock)
                    {
                        if (!downloadQueueList.ContainsKey(thumbCollectFile))
                        {
                            if (downloadQueueList.Count < 5)
                            {
                                ManualResetEvent tmpEvent = new ManualResetEvent(false);
                                downloadQueueList.Add(thumbCollectFile, tmpEvent);
                                ESDDownloadThumbnail threadObj = new ESDDownloadThumbnail(thumbCollectFile, tmpEvent);
                                Thread thumbThread = new Thread(new ThreadStart(threadObj.DownloadImageThread));
                                thumbThread.IsBackground = true;
                                thumbThread.Start();
                            }
                            else
                            {
                                isExtraImage = true;
                            }
                        }
                    }
                }

                if (!isExtraImage)
                {
                    try
                    {
                        updateEvent = downloadQueueList[thumbCollectFile];
                    }
                    catch (Exception)
                    {
                        updateEvent = new ManualResetEvent(false);
                        updateEvent.Set();
                    }
                }
                else
                {
                    updateEvent = new ManualResetEvent(false);
                    updateEvent.Set();
                }
            }

            return data;
        }

        /// <summary>
        /// Reads the largest packed thumbnail (offset196) for image nImgInx from the .lax or .aex
        /// file that holds imagePath, loading that file's table first if needed. Returns null when
        /// there is no such file, no such entry or no stored data.
        /// </summary>
        public byte[] GetThumbnailDataFromLaxAex(string imagePath, int nImgInx)
        {
            byte[] data = null;
            string lxaFile = string.Empty;
            int nImgInxOffset = 0;
            // Choosing the packed file and index base: an existing path is itself the packed file;
            // a path under graphicFolder means its parent folder + ".aex"; any other path its
            // parent + ".lax". The first two treat nImgInx as 1-based, the .lax case as 0-based.
            // Example: "<graphicFolder>\Animals\cat.png" → "<graphicFolder>\Animals.aex".
            if (File.Exists(imagePath))
            {
                lxaFile = imagePath;
                nImgInxOffset = 1;
            }
            else if (imagePath.ToLower().Contains(graphicFolder.ToLower()))
            {
                lxaFile = Path.GetDirectoryName(imagePath) + ".aex";
                nImgInxOffset = 1;
            }
            else
            {
                lxaFile = Path.GetDirectoryName(imagePath) + ".lax";
            }

            if (File.Exists(lxaFile))
            {
                if (imgLibDict == null || !imgLibDict.ContainsKey(lxaFile))
                {
                    GetImageCount(lxaFile);
                }

                int offset = nImgInx - nImgInxOffset;
                uint offset196 = 0;
                FileStream inFile = null;
                BinaryReader bReader = null;

                try
                {
                    // An index outside the table, or a table that was never cached, throws here
                    // and is reported, leaving data null.
                    offset196 = imgLibDict[lxaFile][offset].offset196;
                    if (offset196 > 0)
                    {
                        inFile = new FileStream(lxaFile,
                                                      FileMode.Open,
                                                      FileAccess.Read,
                                                      FileShare.Read);
                        inFile.Seek(offset196, SeekOrigin.Begin);
                        bReader = new BinaryReader(inFile);
                        // Block header of five 32-bit values, 20 bytes; only the first is used,
                        // and the payload after them is that value − 20 bytes, e.g. 1020 → 1000
                        // bytes.
                        uint standWidth = bReader.ReadUInt32();
                        int mode = (int)bReader.ReadUInt32();
                        uint orgSize = bReader.ReadUInt32();
                        int imgCount = (int)bReader.ReadUInt32();
                        int refCount = (int)bReader.ReadUInt32();

                        int nsize = (int)standWidth - 16 - 4;

                        data = new byte[nsize];
                        bReader.Read(data, 0, nsize);
                    }
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("CheckLax2FileVersion Exception:" + ex.ToString());
                }
                finally
                {
                    if (bReader != null)
                    {
                        bReader.Close();
                    }
                    if (inFile != null)
                    {
                        inFile.Close();
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Builds the user-folder path of the thumbnail collection file holding image nImageInx:
        /// the image's folder, that folder's own name repeated inside it, "_thumb", the group
        /// number and ".dat". Example: "&lt;appFolder&gt;\Art\Birds\x.png" with index 30 →
        /// "&lt;userFolder&gt;\Art\Birds\Birds_thumb1.dat", since 30 / 25 = 1.
        /// </summary>
        public string GetThumbnailCollectionFileName(string imagePath, int nImageInx)
        {
            string pathTmp = Path.GetDirectoryName(imagePath);
            int nPos = pathTmp.LastIndexOf('\\');
            string dir = pathTmp + pathTmp.Substring(nPos);
            string index = (nImageInx / ESDImgProcessor.thumNumPerDW).ToString();
            // Replace removes the appFolder prefix; a path not under appFolder keeps its full text
            // and gets userFolder prepended to it as is.
            string thumbCollectFile = dir.Replace(ESDImgProcessor.appFolder, "");
            thumbCollectFile = ESDImgProcessor.userFolder + thumbCollectFile;
            thumbCollectFile = thumbCollectFile + "_thumb" + index + ".dat";
            return thumbCollectFile;
        }

        #endregion

        #region private methods
        /// <summary>
        /// True for a path naming a .lax file outside "layouts - blanks\en-us"; entries of those
        /// files are addressed by 0-based index, all others by 1-based index.
        /// </summary>
        internal static bool IndexedFromZero(string filePath)
        {
            return filePath.Contains(".lax") && !filePath.Contains("layouts - blanks\\en-us");
        }

        /// <summary>
        /// Reads the packed thumbnail of size nThumbsize (0, 1 or 2 selecting offset64, offset128
        /// or offset196) for image nImgInx into data; the table must already be in imgLibDict.
        /// Returns LaxAex when bytes were read and UserFolder otherwise, including after a reported
        /// error.
        /// </summary>
        internal ImageLocation GetDataFromLaxAexFile(string filePath, int nImgInx, int nThumbsize, ref byte[] data)
        {
            ImageLocation result = ImageLocation.UserFolder;
            int nImageInx = 0;
            // Example: nImgInx 5 reads entry 5 of a .lax file that IndexedFromZero accepts, but
            // entry 4 of any other file.
            if (IndexedFromZero(filePath))
            {
                nImageInx = nImgInx;
            }
            else
            {
                nImageInx = nImgInx - 1;
            }

            {
                uint offset = 0;
                FileStream inFile = null;
                BinaryReader bReader = null;

                try
                {
                    // A size other than 0–2, or a zero offset for the requested size, leaves
                    // offset at 0 and nothing is read; no other size is tried instead.
                    if (nThumbsize == 0 && imgLibDict[filePath][nImageInx].offset64 > 0)
                    {
                        offset = imgLibDict[filePath][nImageInx].offset64;
                    }
                    else if (nThumbsize == 1 && imgLibDict[filePath][nImageInx].offset128 > 0)
                    {
                        offset = imgLibDict[filePath][nImageInx].offset128;
                    }
                    else if (nThumbsize == 2 && imgLibDict[filePath][nImageInx].offset196 > 0)
                    {
                        offset = imgLibDict[filePath][nImageInx].offset196;
                    }
                    if (offset > 0)
                    {
                        inFile = new FileStream(filePath, 
                                                      FileMode.Open, 
                                                      FileAccess.Read, 
                                                      FileShare.Read);
                        inFile.Seek(offset, SeekOrigin.Begin);
                        bReader = new BinaryReader(inFile);
                        uint standWidth = bReader.ReadUInt32();
                        int mode = (int)bReader.ReadUInt32();
                        uint orgSize = bReader.ReadUInt32();
                        int imgCount = (int)bReader.ReadUInt32();
                        int refCount = (int)bReader.ReadUInt32();

                        int nsize = (int)standWidth - 16 - 4;

                        data = new byte[nsize];
                        bReader.Read(data, 0, nsize);

                        result = ImageLocation.LaxAex;
                    }
                }
                catch (System.Exception ex)
                {
                    CSReportError.ReportError("CheckLax2FileVersion Exception:" + ex.ToString());
                }
                finally
                {
                    if (bReader != null)
                    {
                        bReader.Close();
                    }
                    if (inFile != null)
                    {
                        inFile.Close();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks for a loose thumbnail beside the unpacked image: the packed file's path without
        /// its extension becomes a folder, the entry's stored name is appended, and the 3-argument
        /// LoadThumbImageLaxFile resolves that into the user folder. Returns UserFolder on success,
        /// None otherwise.
        /// </summary>
        private ImageLocation GetDataFromLocalFolder(string filePath, int nImageInx, int nThumbsize, ref byte[] data)
        {
            ImageLocation result = ImageLocation.None;
            string thumbImagePath = filePath;

            try
            {
                string extName = Path.GetExtension(filePath);

                int pos = thumbImagePath.LastIndexOf('.');
                if (-1 != pos)
                {
                    thumbImagePath = thumbImagePath.Remove(pos);
                }

                thumbImagePath += @"\";

                // Entries of a .lax file are 0-based here and other files 1-based; the extension
                // test ignores case.
                if (extName.ToLower() == ".lax")
                {
                    thumbImagePath += imgLibDict[filePath][nImageInx].orgImageName;
                }
                else
                {
                    thumbImagePath += imgLibDict[filePath][nImageInx - 1].orgImageName;
                }

                if (LoadThumbImageLaxFile(thumbImagePath, nThumbsize, ref data))
                {
                    result = ImageLocation.UserFolder;
                }
            }
            catch (System.Exception ex)
            {
                CSReportError.ReportError("CheckLax3FileVersion Exception:" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Finds a cached JPEG thumbnail for one unpacked image in the user folder. Sizes 0 and 1
        /// first look for ".thumb-128.jpg" or ".thumb-256.jpg" beside the image; failing that,
        /// ".thumb.jpg" is read directly for size 2, or scaled down and saved under the sized name
        /// for 0 and 1. Returns true with data set, otherwise false.
        /// </summary>
        private bool LoadThumbImageLaxFile(string laxFullPath, int nThumbsize, ref byte[] data)
        {
            bool loadsuccess = false;
            // Example: "<appFolder>\A\pic.png" becomes "<userFolder>\A\pic.png", then
            // "<userFolder>\A\pic.thumb-128.jpg" for size 0.
            string localFile = laxFullPath.Replace(appFolder, "");
            localFile = userFolder + localFile;
            // first check thumb 128/256 .jpg file
            string fileExtName = Path.GetExtension(localFile);
            string sizedThumbName = string.Empty;
            if (nThumbsize == 0)
            {
                sizedThumbName = localFile.Replace(fileExtName, ".thumb-128.jpg");
            }
            if (nThumbsize == 1)
            {
                sizedThumbName = localFile.Replace(fileExtName, ".thumb-256.jpg");
            }
            if (!string.IsNullOrEmpty(sizedThumbName) && File.Exists(sizedThumbName))
            {
                data = ReadImageFromFile(sizedThumbName);
                if (data != null)
                {
                    return true;
                }
            }

            string fileToCheck = localFile.Replace(fileExtName, ".thumb.jpg");
            if (File.Exists(fileToCheck))
            {
                // load file 
                if (nThumbsize == 2)
                {
                    data = ReadImageFromFile(fileToCheck);
                }
                else
                {
                    // generated smaller one
                    data = GeneratedThumbFromFile(fileToCheck, sizedThumbName, nThumbsize);
                }
                if (data != null)
                {
                    return true;
                }
            }
            return loadsuccess;
        }

        /// <summary>
        /// Reads image nImageInx from a thumbnail collection file: a 16-bit entry count, then 10
        /// bytes per entry (16-bit image index, 32-bit start offset, 32-bit length). The index is
        /// parsed once into thumLibDict while the thumbnail bytes are read from disk on every call.
        /// Returns false when the file is absent or reading fails.
        /// </summary>
        private bool LoadThumbImageLaxFile(string thumbCollFiles, int nImageInx, int nThumbsize, ref byte[] data)
        {
            bool loadsuccess = false;
            uint startPos = 0;
            uint thumbLength = 0;
            if (thumLibDict == null || !thumLibDict.ContainsKey(thumbCollFiles))
            {
                long imageCount = 0;
                if (thumLibDict == null)
                {
                    lock (imgLibLock)
                    {
                        if (thumLibDict == null)
                        {
                            thumLibDict = new Dictionary<string, List<ThumbnailInfo>>();
                        }
                    }
                }
                if (!thumLibDict.ContainsKey(thumbCollFiles))
                {
                    if (File.Exists(thumbCollFiles))
                    {
                        // Only one thread parses a given file; a thread that finds it already
                        // cached after taking the lock falls through, with data still null, to the
                        // cached lookup below.
                        lock (imgLibLock)
                        {
                            if (!thumLibDict.ContainsKey(thumbCollFiles))
                            {
                                FileStream inFile = null;
                                try
                                {
                                    inFile = new FileStream(thumbCollFiles,
                                                               FileMode.Open,
                                                               FileAccess.Read,
                                                               FileShare.Read);
                                    byte[] countbyte = new byte[2];
                                    byte[] posbyte = new byte[4];
                                    byte[] thumblengthbyte = new byte[4];
                                    inFile.Read(countbyte, 0, countbyte.Length);
                                    imageCount = BitConverter.ToUInt16(countbyte, 0);
                                    List<ThumbnailInfo> thumLib = new List<ThumbnailInfo>();
                                    // While the index is built, the entry whose index equals
                                    // nImageInx is remembered so its bytes can be read in the same
                                    // pass.
                                    for (int i = 0; i < imageCount; i++)
                                    {
                                        ThumbnailInfo thumbnailInfo = new ThumbnailInfo();
                                        inFile.Read(countbyte, 0, countbyte.Length);
                                        thumbnailInfo.index = BitConverter.ToUInt16(countbyte, 0);
                                        inFile.Read(posbyte, 0, posbyte.Length);
                                        thumbnailInfo.startPos = BitConverter.ToUInt32(posbyte, 0);
                                        inFile.Read(thumblengthbyte, 0, thumblengthbyte.Length);
                                        thumbnailInfo.thumbLength = BitConverter.ToUInt32(thumblengthbyte, 0);
                                        thumLib.Add(thumbnailInfo);
                                        if (thumbnailInfo.index == nImageInx)
                                        {
                                            startPos = thumbnailInfo.startPos;
                                            thumbLength = thumbnailInfo.thumbLength;
                                        }
                                    }
                                    // If no entry matches, startPos and thumbLength stay 0, so
                                    // data becomes an empty array and the call still reports
                                    // success.
                                    data = new byte[thumbLength];
                                    inFile.Seek((long)startPos, SeekOrigin.Begin);
                                    inFile.Read(data, 0, (int)thumbLength);
                                    // The index is stored only after the read succeeds; a failure
                                    // leaves the file uncached and returns false.
                                    thumLibDict.Add(thumbCollFiles, thumLib);
                                    loadsuccess = true;
                                }
                                catch (Exception ex)
                                {
                                    CSReportError.ReportError("LoadThumbImageLaxFile Exception:" + ex.ToString());
                                    return loadsuccess;
                                }
                                finally
                                {
                                    if (inFile != null)
                                    {
                                        inFile.Close();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        return loadsuccess;
                    }
                }
            }
            // Cached path: data is still null, so the entry is looked up in the stored index and
            // its bytes are read; with no matching entry offset and length stay 0.
            if (data == null)
            {
                List<ThumbnailInfo> thumLib = thumLibDict[thumbCollFiles];
                int index = nImageInx;
                foreach (ThumbnailInfo thumbInfo in thumLib)
                {
                    if (thumbInfo.index == index)
                    {
                        startPos = thumbInfo.startPos;
                        thumbLength = thumbInfo.thumbLength;
                        break;
                    }
                }
                // The file may have been removed since it was indexed; then nothing is read and
                // false is returned.
                if (File.Exists(thumbCollFiles))
                {
                    FileStream inFile = null;
                    try
                    {
                        inFile = new FileStream(thumbCollFiles,
                                                   FileMode.Open,
                                                   FileAccess.Read,
                                                   FileShare.Read);
                        data = new byte[thumbLength];
                        inFile.Seek((long)startPos, SeekOrigin.Begin);

                        inFile.Read(data, 0, (int)thumbLength);
                        loadsuccess = true;
                    }
                    catch (Exception ex)
                    {
                        CSReportError.ReportError("LoadThumbImageLaxFile Exception:" + ex.ToString());
                    }
                    finally
                    {
                        if (inFile != null)
                        {
                            inFile.Close();
                        }
                    }

                }

            }

            return loadsuccess;
        }

        /// <summary>
        /// Makes a JPEG thumbnail at most 192 pixels on its longer side from the user-folder copy
        /// of aexPath, keeping the aspect ratio with 2 pixels as the smallest side; the decoding
        /// runs under imgLibLock.
        /// </summary>
        private bool GetLocalGraphicThumbnail(string aexPath, int nThumbsize, ref byte[] data)
        {
            bool loadsuccess = false;
            string localPath = aexPath.Replace(appFolder, "");
            localPath = userFolder + localPath;
            if (File.Exists(localPath))
            {
                lock (imgLibLock)
                {
                    Image srcImage = null;
                    Image smallImage = null;
                    try
                    {
                        srcImage = Image.FromFile(localPath);
                        int nHeight = 192;
                        int nWidth = 192;
                        // Example: 400 × 800 gives width 400 × 192 / 800 = 96 and height 192; 1000
                        // × 5 gives height 5 × 192 / 1000 = 0, raised to 2.
                        if (srcImage.Height > srcImage.Width)
                        {
                            nWidth = srcImage.Width * 192 / srcImage.Height;
                            if (nWidth < 2)
                            {
                                nWidth = 2;
                            }
                        }
                        else
                        {
                            nHeight = srcImage.Height * 192 / srcImage.Width;
                            if (nHeight < 2)
                            {
                                nHeight = 2;
                            }
                        }
                        // The scaled image is encoded as JPEG into memory and returned as a byte
                        // array.
                        smallImage = srcImage.GetThumbnailImage(nWidth, nHeight, null, IntPtr.Zero);
                        MemoryStream msImage = new MemoryStream();
                        smallImage.Save(msImage, ImageFormat.Jpeg);
                        data = msImage.ToArray();
                        loadsuccess = true;
                    }
                    catch (System.Exception ex)
                    {
                        CSReportError.ReportError("GetLocalGraphicThumbnail:" + localPath + "\r\n Exception:" + ex.ToString());
                    }
                    finally
                    {
                        if (srcImage != null)
                        {
                            srcImage.Dispose();
                        }
                        if (smallImage != null)
                        {
                            smallImage.Dispose();
                        }
                    }

                }
            }

            return loadsuccess;
        }

        // return true if bg image didn't find;
        private bool CheckLocalAexFile(string aexPath, int nImageInx, int nThumbsize, ref byte[] data)
        {
            // Returns false once a thumbnail has been built from the loose image of 1-based entry
            // nImageInx, true otherwise. The path is everything from "Graphics" onward of aexPath
            // without its extension, under userFolder, plus the entry's stored name; the table
            // must already be cached. Example: "<app>\Graphics\Birds.aex", entry 2 named "owl.png"
            // → "<userFolder>" + "Graphics\Birds\owl.png".
            Boolean result = true;
            string localPath = aexPath;
            int nPos = localPath.LastIndexOf('.');
            if (-1 != nPos)
            {
                localPath = localPath.Remove(nPos);
            }

            int nStart = localPath.IndexOf("Graphics");
            localPath = localPath.Substring(nStart);
            localPath = userFolder + localPath;
            localPath += @"\";
            localPath += imgLibDict[aexPath][nImageInx-1].orgImageName;

            if (File.Exists(localPath))
            {
                Image srcImage = null;
                Image smallImage = null;
                try
                {
                    srcImage = Image.FromFile(localPath);
                    int nHeight = 192;
                    int nWidth = 192;
                    // Same 192-pixel fitting as GetLocalGraphicThumbnail, but without taking
                    // imgLibLock.
                    if (srcImage.Height > srcImage.Width)
                    {
                        nWidth = srcImage.Width * 192 / srcImage.Height;
                        if (nWidth < 2)
                        {
                            nWidth = 2;
                        }
                    }
                    else
                    {
                        nHeight = srcImage.Height * 192 / srcImage.Width;
                        if (nHeight < 2)
                        {
                            nHeight = 2;
                        }
                    }
                    smallImage = srcImage.GetThumbnailImage(nWidth, nHeight, null, IntPtr.Zero);
                    MemoryStream msImage = new MemoryStream();
                    smallImage.Save(msImage, ImageFormat.Jpeg);
                    data = msImage.ToArray();
                    result = false;
                }
                catch (System.Exception ex)
                {
                    CSReportError.ReportError("CheckLocalAexFile Exception:" + ex.ToString());
                }
                finally
                {
                    if (srcImage != null)
                    {
                        srcImage.Dispose();
                    }
                    if (smallImage != null)
                    {
                        smallImage.Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the whole file into a new array; on any error the failure is reported and null is
        /// returned.
        /// </summary>
        private Byte[] ReadImageFromFile(string imageName)
        {
            FileStream inStream = null;
            Byte[] returnData = null;
            try
            {
                inStream = new FileStream(imageName,
                                          FileMode.Open,
                                          FileAccess.Read,
                                          FileShare.Read);
                returnData = new Byte[inStream.Length];
                inStream.Read(returnData, 0, (int)inStream.Length);
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("ReadImageFromFile Exception:" + ex.ToString());
            }
            finally
            {
                if (inStream != null)
                {
                    inStream.Close();
                }
            }
            return returnData;
        }

        /// <summary>
        /// Scales an image file to a quarter of its dimensions for size 0, or half for any other
        /// size, returns the JPEG bytes and, when thumbImage does not exist yet, saves them there
        /// too. Example: 800 × 600 at size 0 gives 200 × 150.
        /// </summary>
        private byte[] GeneratedThumbFromFile(string imageName, string thumbImage, int nThumbsize)
        {
            byte[] returnData = null;
            double dzoom = 0.25;
            if (nThumbsize != 0)
            {
                dzoom = 0.5;
            }
            Image srcImage = null;
            Image smallImage = null;

            try
            {
                srcImage = Image.FromFile(imageName);
                smallImage = srcImage.GetThumbnailImage((int)(srcImage.Width * dzoom), (int)(srcImage.Height * dzoom), null, IntPtr.Zero);
                MemoryStream msImage = new MemoryStream();
                smallImage.Save(msImage, ImageFormat.Jpeg);
                returnData = msImage.ToArray();

                // Double-checked under fileWriteObject: the unlocked test skips the lock once the
                // file exists, the locked one keeps two threads from both creating it. A failed
                // write is reported and the bytes are still returned.
                if (!File.Exists(thumbImage))
                {
                    lock (fileWriteObject)
                    {
                        if (!File.Exists(thumbImage))
                        {
                            FileStream outMs = null;
                            try
                            {
                                outMs = new FileStream(thumbImage,
                                                          FileMode.Create,
                                                          FileAccess.Write);
                                outMs.Write(returnData, 0, returnData.Length);
                            }
                            catch (System.Exception ex)
                            {
                                CSReportError.ReportError("GeneratedThumbFromFile Exception:" + ex.ToString());
                            }
                            finally
                            {
                                if (outMs != null)
                                {
                                    outMs.Close();
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CSReportError.ReportError("GeneratedThumbFromFile Exception:" + ex.ToString());
            }
            finally
            {
                if (srcImage != null)
                {
                    srcImage.Dispose();
                }
                if (smallImage != null)
                {
                    smallImage.Dispose();
                }
            }

            return returnData;
        }

        /// <summary>
        /// Feeds imageData in 2000-byte blocks through a zlib.ZOutputStream wrapped around outMs
        /// and flushes it, so the decompressed bytes are written to outMs. Returns false when zlib
        /// throws.
        /// </summary>
        internal bool UnCompressData(Stream outMs, Byte[] imageData)
        {
            bool success = true;
            zlib.ZOutputStream decompressionStream = null;
            MemoryStream inStream = null;
            try
            {
                decompressionStream = new zlib.ZOutputStream(outMs);
                inStream = new MemoryStream(imageData);
                byte[] block = new byte[2000];
                int read;
                while ((read = inStream.Read(block, 0, block.Length)) > 0)
                {
                    decompressionStream.Write(block, 0, read);
                }

                decompressionStream.Flush();
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("UnCompressData Exception:" + ex.ToString());
                success = false;
            }
            finally
            {
                if (decompressionStream != null)
                {
                    decompressionStream.Close();
                }
                if (inStream != null)
                {
                    inStream.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// Writes image laxIndex, 1-based with 0 treated as 1, to sDestin. It first reads the
        /// packed copy from the .lax file that holds laxFullPath, stored raw or zlib-compressed; if
        /// that does not succeed it falls back to the user-folder file or its .zip sibling. Returns
        /// whether a file was written.
        /// </summary>
        public bool ExtractImageFromLax(string laxFullPath, int laxIndex, string sDestin)
        {
            // User-folder paths are mapped back to installation paths so the .lax lookup and the
            // later appFolder strip both work.
            if (laxFullPath.ToLower().Contains(userFolder.ToLower()))
            {
                laxFullPath = laxFullPath.Replace(userFolder, appFolder);
            }

            bool success = false;
            string localPath = laxFullPath;
            // A path without ".lax" uses its parent folder + ".lax"; one with ".lax" inside but
            // not at the end, e.g. "<app>\L\Set.lax\p.jpg", has that text removed and becomes
            // "<app>\L\Set" + ".lax"; a path ending in .lax is used as is.
            if (!laxFullPath.Contains(".lax"))
            {
                string laxPath = Path.GetDirectoryName(laxFullPath);
                localPath = laxPath + ".lax";
            }
            else
            {
                string extName = laxFullPath.Substring(laxFullPath.Length - 4, 4).ToLower();
                if (extName != ".lax")
                {
                    localPath = laxFullPath.Replace(".lax", "");
                    localPath = Path.GetDirectoryName(localPath) + ".lax";
                }
                else
                {
                    localPath = laxFullPath;
                }
            }
            

            if (File.Exists(localPath))
            {
                // Loads the table so the entry's offsetImage can be looked up.
                GetImageCount(localPath);
                if (laxIndex == 0)
                {
                    laxIndex = 1;
                }
                UInt32 offset = imgLibDict[localPath][laxIndex - 1].offsetImage;
                FileStream inFile = null;
                BinaryReader inReader = null;
                FileStream outMs = null;
                try
                {
                    inFile = new FileStream(localPath,
                                                  FileMode.Open,
                                                  FileAccess.Read,
                                                  FileShare.Read);
                    inFile.Seek(offset, SeekOrigin.Begin);
                    inReader = new BinaryReader(inFile);
                    // Image block header: total length, a flag that is skipped, the storage mode
                    // and the original length. The payload read is length − 12 bytes, e.g. length
                    // 5012 → 5000 bytes.
                    int length = inReader.ReadInt32();
                    //read flag
                    inReader.ReadInt32();

                    int mode = inReader.ReadInt32();
                    int orgLength = inReader.ReadInt32();
                    int nsize = length - 4 - 4 - 4;
                    Byte[] imageData = new Byte[nsize];
                    inReader.Read(imageData, 0, nsize);
                    switch (mode)
                    {
                        case (int)ImageMode.ORG:
                            {
                                // Raw data is written only when its size equals the original
                                // length; otherwise success stays false and the fallback runs.
                                if (orgLength == nsize)
                                {
                                    outMs = new FileStream(sDestin,
                                                           FileMode.Create);
                                    outMs.Write(imageData, 0, nsize);
                                    success = true;
                                }
                                break;
                            }
                        case (int)ImageMode.ZLIB:
                            {
                                outMs = new FileStream(sDestin,
                                                       FileMode.Create);
                                success = (UnCompressData(outMs, imageData));
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("ExtractImage Exception:" + ex.ToString());
                }
                finally
                {
                    if (outMs != null)
                    {
                        outMs.Close();
                    }
                    if (inReader != null)
                    {
                        inReader.Close();
                    }
                    if (inFile != null)
                    {
                        inFile.Close();
                    }
                }
            }

            // extract from local folder
            if (!success)
            {
                // Fallback: strip appFolder and any ".lax" text, then prefix userFolder; a ".zip"
                // beside that name is decompressed into sDestin, otherwise the plain file, if
                // present, is copied over sDestin.
                string localFile = laxFullPath.Replace(appFolder, "");
                if (localFile.Contains(".lax"))
                {
                    localFile = localFile.Replace(".lax", "");
                }
                localFile = userFolder + localFile;
                FileStream outMs = null;
                FileStream inFile = null;
                BinaryReader inReader = null;
                try
                {
                    if (File.Exists(localFile + ".zip"))
                    {
                        inFile = new FileStream(localFile + ".zip",
                                                              FileMode.Open,
                                                              FileAccess.Read,
                                                              FileShare.Read);
                        inReader = new BinaryReader(inFile);
                        Byte[] imageData = new Byte[inFile.Length];
                        inReader.Read(imageData, 0, (int)inFile.Length);

                        outMs = new FileStream(sDestin,
                                               FileMode.Create);
                        success = (UnCompressData(outMs, imageData));
                    }
                    else if (File.Exists(localFile))
                    {
                        File.Copy(localFile, sDestin, true);
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("ExtractImage Exception:" + ex.ToString());
                }
                finally
                {
                    if (outMs != null)
                    {
                        outMs.Close();
                    }
                    if (inReader != null)
                    {
                        inReader.Close();
                    }
                    if (inFile != null)
                    {
                        inFile.Close();
                    }
                }
            }
            return success;

        }
        /// <summary>
        /// Returns true only when neither the .aex file for aexFullPath nor the user-folder copy of
        /// the graphic exists; otherwise false. graphicPath is set to the appFolder-relative path
        /// whenever the .aex file is missing, and no image is extracted.
        /// </summary>
        public bool ExtractImageFromAex(string aexFullPath, int aexIndex, ref string graphicPath)
        {
            if (aexFullPath.ToLower().Contains(userFolder.ToLower()))
            {
                aexFullPath = aexFullPath.Replace(userFolder, appFolder);
            }
            bool success = false;
            string localPath = aexFullPath;

                if (!aexFullPath.Contains(".aex"))
                {
                    localPath = Path.GetDirectoryName(aexFullPath) + ".aex";
                }
                if (!File.Exists(localPath))
                {
                    graphicPath = aexFullPath.Replace(appFolder, "");
                    localPath = userFolder + graphicPath;
                    if (!File.Exists(localPath))
                    {
                        return true;
                    }
                }
            return success;

        }

        /// <summary>
        /// Returns false when the graphic is available locally, either listed by file name in the
        /// sibling .aex or present in the user folder, and true when it must be downloaded. On the
        /// user-folder path aGraphicFile is rewritten to the user-folder name, without ".zip" and
        /// with the first matching extension from fileTypes when it had none.
        /// </summary>
        private bool CheckGraphicOnLocal(ref string aGraphicFile)
        {
            int nPos = aGraphicFile.LastIndexOf('\\');
            if (nPos == -1)
            {
                return false;
            }
            // Example: "<app>\Graphics\Birds\owl.png" → "<app>\Graphics\Birds.aex", searched for
            // "owl.png" with exact case.
            string path = aGraphicFile.Substring(0, nPos) + ".aex";
            if (System.IO.File.Exists(path))
            {
                int idx = GetImageIndexFromName(System.IO.Path.GetFileName(aGraphicFile), path);
                if (idx > 0)
                {
                    return false;
                }
            }
            // From here on the name is the user-folder one, and it reaches the caller through the
            // ref argument.
            aGraphicFile = aGraphicFile.Replace(appFolder, userFolder);
            aGraphicFile = aGraphicFile.Contains(".zip") ? aGraphicFile.Replace(".zip", "") : aGraphicFile;
            string extName = System.IO.Path.GetExtension(aGraphicFile);
            if (string.IsNullOrEmpty(extName))
            {
                string tmpName = string.Empty;
                // The first existing "name.type" wins; if none exists the name keeps no extension
                // and the existence test below fails.
                foreach (string type in fileTypes)
                {
                    tmpName = aGraphicFile + "." + type;
                    if (System.IO.File.Exists(tmpName))
                    {
                        aGraphicFile = tmpName;
                        break;
                    }
                }
            }
            if (System.IO.File.Exists(aGraphicFile))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds to downloadList, as userFolder-relative keys with value 0, every graphic named by
        /// the template's xPathLink or xPhotoPathLink nodes that CheckGraphicOnLocal reports
        /// missing. Returns true when downloadList has any entries, counting those present before
        /// the call.
        /// </summary>
        public bool CheckGraphicSize(string xmlTempFile, Dictionary<string, int> downloadList)
        {
            bool needDownload = false;

            XmlDocument xmlDoc = new XmlDocument();
            using (XmlTextReader xTReader = new XmlTextReader(xmlTempFile))
            {
                xTReader.WhitespaceHandling = WhitespaceHandling.None;
                xTReader.XmlResolver = null;
                xmlDoc.Load(xTReader);
            }

            {
                XmlNodeList xList = xmlDoc.SelectNodes(xPathLink + "|" + xPhotoPathLink);
                foreach (XmlNode xNode in xList)
                {
                    if (!string.IsNullOrEmpty(xNode.InnerText.Trim()))
                    {
                        string graphicPath = string.Empty;
                        {
                            // Node text is relative; leading backslashes are trimmed before
                            // graphicFolder is put in front.
                            graphicPath = ESDImgProcessor.graphicFolder + xNode.InnerText.TrimStart('\\');
                            if (CheckGraphicOnLocal(ref graphicPath))
                            {
                                graphicPath = graphicPath.Replace(userFolder, "");
                                if (!downloadList.ContainsKey(graphicPath))
                                {
                                    downloadList.Add(graphicPath, 0);
                                }
                            }
                        }
                    }
                }

                if (downloadList.Count > 0)
                {
                    needDownload = true;
                }

                return needDownload;
            }
        }

        /// <summary>
        /// Adds the layout itself, without ".lax", to downloadList, asks
        /// ESDDownloadProcessor.DownloadFileSize for the total, then removes every non-template
        /// entry that is already local and subtracts its stored value. Returns the remaining total;
        /// Add throws if the layout key is already in the list.
        /// </summary>
        public int GetLayoutAndGraphicSize(string layoutFile, Dictionary<string, int> downloadList)
        {
            if (layoutFile.ToLower().Contains(userFolder.ToLower()))
            {
                layoutFile = layoutFile.Replace(userFolder, appFolder);
            }
            int totalSize = 0;
            string downloadfileName = layoutFile;
            if (layoutFile.Contains(".lax"))
            {
                downloadfileName = layoutFile.Replace(".lax", "");
            }
                
            downloadList.Add(downloadfileName.Replace(appFolder, ""), 0);
            ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();
            totalSize = downloadProcessor.DownloadFileSize(downloadList, true);

            //remove local data
            List<string> needRemoveList = new List<string>();
            string fileName = string.Empty;

            // Removal happens in a second loop because a Dictionary cannot be changed while it is
            // being enumerated.
            foreach (KeyValuePair<string,int> item in downloadList)
            {
                // Template entries are never removed, whatever is on disk.
                if (!item.Key.ToLower().Contains(ESDImgProcessor.templateExtension.ToLower()))
                {
                    fileName = ESDImgProcessor.appFolder + item.Key;
                    if (!CheckGraphicOnLocal(ref fileName))
                    {
                        needRemoveList.Add(item.Key);
                    }
                }
            }

            foreach (string item in needRemoveList)
            {
                totalSize -= downloadList[item];
                downloadList.Remove(item);
            }
                       
            return totalSize;
        }

        /// <summary>
        /// Asks DownloadFileSize for the total of downloadList, passing false where
        /// GetLayoutAndGraphicSize passes true; returns 0 for an empty list without calling it.
        /// </summary>
        public int GetGraphicSize(Dictionary<string, int> downloadList)
        {
            int totalSize = 0;

            if (downloadList.Count > 0)
            {
                ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();
                totalSize = downloadProcessor.DownloadFileSize(downloadList,false);
            }

            return totalSize;
        }

        /// <summary>
        /// Downloads a relative graphic path into the user folder. Zip data whose inner extension
        /// is templateExtension is saved raw and also decompressed into xmlTempFile; other zip data
        /// is decompressed beside it without ".zip"; plain data is saved, and a template is also
        /// copied over xmlTempFile. Returns false for a target outside userFolder or on an
        /// exception, and true when the download returned null.
        /// </summary>
        public bool GetGraphicFromWeb(string xmlTempFile, string graphicFile)
        {
            //graphicFile == relative path
            bool success = true;
            try
            {
                string localPath = userFolder + graphicFile;
                bool isZip = false;
                string fileType = string.Empty;
                ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();
                byte[] imageData = downloadProcessor.DownloadImageFromWeb(graphicFile, ref fileType, ref isZip, 0);

                // A name without a dot gets the extension reported by the download.
                if (!graphicFile.Contains('.'))
                {
                    localPath = localPath + "." + fileType;
                }

                if (imageData != null)
                {
                    if (!IsInUserFolder(localPath))
                    {
                        return false;
                    }
                    if (localPath.Contains(".zip") || isZip)
                    {
                        string tmpName = localPath.ToLower().Replace(".zip", "");
                        fileType = System.IO.Path.GetExtension(tmpName);
                        // Here fileType comes from GetExtension and keeps its leading dot, so
                        // templateExtension is compared as is; the non-zip branch below trims the
                        // dot for its comparison.
                        if (fileType.ToLower() == ESDImgProcessor.templateExtension.ToLower())
                        {
                            downloadProcessor.SaveImageDataToFile(localPath, imageData);
                            localPath = xmlTempFile;
                        }
                        localPath = localPath.Contains(".zip") ? localPath.Replace(".zip", "") : localPath;
                        // xmlTempFile is the one target allowed outside userFolder.
                        if (localPath != xmlTempFile && !IsInUserFolder(localPath))
                        {
                            return false;
                        }
                        success = downloadProcessor.UnCompressData(localPath, imageData);
                    }
                    else
                    {
                        downloadProcessor.SaveImageDataToFile(localPath, imageData);
                        if (fileType.ToLower() == ESDImgProcessor.templateExtension.TrimStart('.').ToLower())
                        {
                            System.IO.File.Copy(localPath, xmlTempFile, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("ExtractGraphicFromFile Exception:" + ex.ToString());
                success = false;
            }
            return success;
        }

        public bool GetGraphicFromWeb(string graphicFile)
        {
            int size = 0;
            return GetGraphicFromWeb(graphicFile, ref size);
        }

        /// <summary>
        /// Downloads a relative graphic into userFolder, decompressing when the download reports
        /// zip, and sets size to the number of bytes downloaded before decompression. Returns false
        /// when nothing came back, the target is outside userFolder, or the save or decompress call
        /// returns false.
        /// </summary>
        public bool GetGraphicFromWeb(string graphicFile, ref int size)
        {
            //graphicFile == relative path
            bool success = false;
            size = 0;
            try
            {
                string localPath = userFolder + graphicFile;
                bool isZip = false;
                string fileType = string.Empty;
                ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();
                byte[] imageData = downloadProcessor.DownloadImageFromWeb(graphicFile, ref fileType, ref isZip, 0);
                if (imageData != null)
                {
                    if (!IsInUserFolder(localPath))
                    {
                        return false;
                    }
                    if (isZip)
                    {
                        success = downloadProcessor.UnCompressData(localPath, imageData);
                    }
                    else
                    {
                        success = downloadProcessor.SaveImageDataToFile(localPath, imageData);
                    }

                    size = imageData.Length;
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("ExtractGraphicFromFile Exception:" + ex.ToString());
                success = false;
            }
            return success;
        }


        /// <summary>
        /// Resolves userFolder, or the current directory when userFolder is empty, and localPath to
        /// full paths, so ".." segments are applied, and tests by case-insensitive prefix. For the
        /// empty case a trailing separator is appended so a directory such as "work" does not
        /// prefix-match a sibling such as "workshop".
        /// </summary>
        private static bool IsInUserFolder(string localPath)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(userFolder) ? "." : userFolder);
            if (string.IsNullOrEmpty(userFolder) && !root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(localPath);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Starts one background thread running UpdateThumbnailThread; each call starts another.
        /// </summary>
        public void StartUpdateThumbnailThread()
        {
            Thread updateThumbnailThread = new Thread(new ThreadStart(UpdateThumbnailThread));
            updateThumbnailThread.IsBackground = true;
            updateThumbnailThread.Start();
        }
        /// <summary>
        /// Loops forever: every 200 ms it takes callbacks from the front of simpleList, most
        /// recently requested first, and invokes them one by one until the list is empty. Each
        /// callback runs while lock(simpleList) is held, so GetThumbnailData calls queueing on
        /// other threads wait until it returns; exceptions from a callback are not caught here.
        /// </summary>
        private void UpdateThumbnailThread()
        {
            DoImageUpdateCallback callBack;
            while (true)
            {
                Thread.Sleep(200);
                // Count is read without the lock; the re-check inside the lock makes sure an entry
                // is still there before it is taken.
                while (simpleList.Count > 0)
                {
                    lock (simpleList)
                    {
                        if (simpleList.Count > 0)
                        {
                            callBack = simpleList[0];
                            simpleList.Remove(callBack);
                            callBack.Invoke();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
