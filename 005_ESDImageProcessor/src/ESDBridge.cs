namespace ESDImageProcessor
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using MonetData.Struct;

    using Telranix.ContentBrowser.Extension;
    using Telranix.ContentBrowser.Extension.LibraryItems;


    public class ESDBridge
    {
        public void AexGraphicDownloadLoc(AEXLAXLocation loc)
        {
            ESDImgProcessor esdImgProcessor = new ESDImgProcessor();

            string content = string.Empty;

            // Only fetches from the web when a graphic reference could be pulled from the package
            // at this index.
            if (esdImgProcessor.ExtractImageFromAex(loc.Path, loc.Index, ref content))
            {
                esdImgProcessor.GetGraphicFromWeb(content);
            }

            //if content is not an ESD graphic for example a flash file
            //the "Kit" extension sent to the browser needs to be matched
            if (!loc.Path.Contains(".aex"))
            {
                // "C:\G\Pack\img.swf" becomes Path "C:\G\Pack.aex" and Name "img". The path needs
                // a backslash and the file name a dot, or Substring and Remove throw.
                int index = loc.Path.LastIndexOf('\\');
                string aexPath = loc.Path.Substring(0, index) + ".aex";
                string name = loc.Path.Substring(index + 1);
                index = name.LastIndexOf('.');
                name = name.Remove(index);

                loc.Path = aexPath; //content extension in browser is ".aex"
                loc.Name = name; //name needs to reflect actual content name
            }
        }

        public bool AexGraphicDownload(LibraryImageItem lii, ref AEXLAXLocation loc)
        {
            // This rewrites the item's own ContentPath, so the caller's item points at the
            // application folder from here on.
            if (lii.ContentPath.Contains(ESDImgProcessor.userFolder))
            {
                lii.ContentPath = lii.ContentPath.Replace(ESDImgProcessor.userFolder, ESDImgProcessor.appFolder);
            }

            //if content is not an AEX then it is an image or fla or swf
            //the corresponding aex needs to be back traced since that
            //is what we pass to the download source
            if (lii.ContentPath.Contains(".aex") == false)
            {
                // The package file is the parent folder with ".aex" added, so "C:\G\Pack\img.png"
                // gives "C:\G\Pack.aex" and the name "img". The path needs a backslash and the
                // file name a dot, or Substring and Remove throw.
                int index = lii.ContentPath.LastIndexOf('\\');
                string aexPath = lii.ContentPath.Substring(0, index) + ".aex";

                //file info cache is case sensitive so items in library can
                //have inconsistent case mismatches with the disk file, ensure
                //that if the file exists on disk, the case is consistent
                //with what we expect by using directory search method
                if (File.Exists(aexPath))
                {
                    DirectoryInfo di = new DirectoryInfo(ESDImgProcessor.graphicFolder);

                    // Searches the whole graphic folder tree for the first file whose full path
                    // matches ignoring case, then takes that file's on-disk spelling. If nothing
                    // matches, the derived spelling stays.
                    foreach (FileInfo fi in di.GetFiles("*.aex", SearchOption.AllDirectories))
                    {
                        if (fi.FullName.ToLower() == aexPath.ToLower())
                        {
                            aexPath = fi.FullName; break;
                        }
                    }
                }

                string name = lii.ContentPath.Substring(index + 1);
                index = name.LastIndexOf('.');
                name = name.Remove(index);

                loc.Path = aexPath;
                // The item index is kept as is; only the path and name are mapped to the package.
                loc.Index = lii.ContentIndex;
                loc.Name = name;
            }
            else
            {
                loc.Path = lii.ContentPath;
                loc.Index = lii.ContentIndex;
                loc.Name = lii.Name;
            }

            // Always true; the derived location is returned through loc.
            return true;
        }

        public bool AexGraphicDownloadHCS(LibraryImageItem lii, ref AEXLAXLocation loc)
        {
            // This rewrites the item's own AEXPath, so the caller's item points at the application
            // folder from here on.
            if (lii.AEXPath.Contains(ESDImgProcessor.userFolder))
            {
                lii.AEXPath = lii.AEXPath.Replace(ESDImgProcessor.userFolder, ESDImgProcessor.appFolder);
            }

            //if content is not an AEX then it is an image or fla or swf
            //the corresponding aex needs to be back traced since that
            //is what we pass to the download source
            if (lii.AEXPath.Contains(".aex") == false)
            {
                // Same derivation as for ContentPath, but from AEXPath: "C:\G\Pack\img.png" gives
                // "C:\G\Pack.aex" and the name "img".
                int index = lii.AEXPath.LastIndexOf('\\');
                string aexPath = lii.AEXPath.Substring(0, index) + ".aex";

                //file info cache is case sensitive so items in library can
                //have inconsistent case mismatches with the disk file, ensure
                //that if the file exists on disk, the case is consistent
                //with what we expect by using directory search method
                if (File.Exists(aexPath))
                {
                    DirectoryInfo di = new DirectoryInfo(ESDImgProcessor.graphicFolder);
                    
                    foreach (FileInfo fi in di.GetFiles("*.aex", SearchOption.AllDirectories))
                    {
                        if (fi.FullName.ToLower() == aexPath.ToLower())
                        {
                            aexPath = fi.FullName; break;
                        }
                    }
                }

                string name = lii.AEXPath.Substring(index + 1);
                index = name.LastIndexOf('.');
                name = name.Remove(index);

                loc.Path = aexPath;
                loc.Index = lii.AEXIndex;
                loc.Name = name;
            }
            else
            {
                loc.Path = lii.AEXPath;
                loc.Index = lii.AEXIndex;
                loc.Name = lii.Name;
            }

            return true;
        }

        public void GraphicDragDrop(System.Collections.Specialized.StringCollection files, IList<AEXLAXLocation> selectedItems)
        {
            // One processor is reused for every selected item.
            ESDImgProcessor esdImgProcessor = new ESDImgProcessor();

            foreach (AEXLAXLocation loc in selectedItems)
            {
                string content = string.Empty;

                // A failed extraction only skips the fetch for this item; its entries are still
                // added below.
                if (esdImgProcessor.ExtractImageFromAex(loc.Path, loc.Index, ref content))
                {
                    esdImgProcessor.GetGraphicFromWeb(content);
                }

                //if content is not an ESD graphic for example a flash file
                //the "Kit" extension sent to the browser needs to be matched
                if (!loc.Path.Contains(".aex"))
                {
                    int index = loc.Path.LastIndexOf('\\');
                    string aexPath = loc.Path.Substring(0, index) + ".aex";
                    string name = loc.Path.Substring(index + 1);
                    index = name.LastIndexOf('.');
                    name = name.Remove(index);

                    // Each item adds three entries in a fixed order: path, index, name. Readers of
                    // the collection rely on that grouping of three.
                    files.Add(aexPath);
                    files.Add(loc.Index.ToString());
                    files.Add(name);
                }
                else
                {
                    files.Add(loc.Path);
                    files.Add(loc.Index.ToString());
                    files.Add(loc.Name);
                }
            }
        }
    }
}
