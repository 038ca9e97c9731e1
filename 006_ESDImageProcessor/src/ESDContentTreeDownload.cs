/*
 * Keeps local content files in step with the ESD web service and with a bundled copy under the
 * application folder. Hashes are SHA-1 digests of file contents: GetFileHash reads the local file,
 * GetOnlineHash asks the service, and CompareFileHash and UpdateFileFromOnline use them to decide
 * whether a file matches or must be replaced. Paths sent to the service are local paths with the
 * application or user folder prefix cut off. Contentsynchronization first seeds a missing user
 * file from the application folder and then asks the service for a newer one. CopyThumbnailCache
 * seeds whole thumbnail folders through the recursive CopyDirectoryTree, and every member is
 * static and reads shared settings from ESDImgProcessor.
 */
using System;
using System.IO;

using System.Linq;
using Welridex;
using System.Security.Cryptography;

namespace ESDImageProcessor
{
    public class ESDContentTreeDownload
    {
        /// <summary>
        /// Returns the SHA-1 digest of the file's bytes, or null when the file does not exist; a
        /// read failure on an existing file is not caught here and reaches the caller.
        /// </summary>
        public static byte[] GetFileHash(string fileName)
        {
            byte[] fileHash = null;
            if (File.Exists(fileName))
            {
                using (HashAlgorithm hasher = new SHA1Managed())
                {
                    using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        fileHash = hasher.ComputeHash(stream);
                    }
                }


            }
           return fileHash;
        }

        /// <summary>
        /// Asks the service at the primary URL only for the stored hash of fileName under the
        /// current product ID and line; any exception, including a failed connection, yields null.
        /// </summary>
        public static byte[] GetOnlineHash(string fileName)
        {
            byte[] fileHash = null;
            try
            {
                ESDImageProcessor.ESDWebService.ESDWebService service =
                 new ESDImageProcessor.ESDWebService.ESDWebService();

                service.Url = ESDImgProcessor.pWebserviceURL;

                fileHash = service.DownloadContentFileHash(ESDImgProcessor.productID, ESDImgProcessor.productLine, fileName);

            }
            catch (Exception)
            {
            }

            return fileHash;
        }

        public static bool CompareFileHash(string path, string fileName)
        {
            string localPath = path + "//" +fileName;
            byte[] localHash = GetFileHash(localPath);

            // The service path is the local path with the application folder prefix removed, so
            // both hashes refer to the same relative file.
            string onLinePath = localPath.Replace(ESDImgProcessor.appFolder, "");

            byte[] onlineHash = GetOnlineHash(onLinePath);

            // A missing local file or a failed service call gives no hash, which never matches.
            return localHash != null && onlineHash != null && Enumerable.SequenceEqual(localHash, onlineHash);
        }

       
       

        /// <summary>
        /// Sends the current local hash (null when the file is absent) and the user-relative path,
        /// and writes any non-null reply over the file, creating its folder first. Returns true
        /// only when bytes were written; a null reply or any exception gives false.
        /// </summary>
        public static bool UpdateFileFromOnline(string fullPath)
        {

            bool updated = false;
            byte[] localHash = GetFileHash(fullPath);

            string path = fullPath.Replace(ESDImgProcessor.userFolder, "");

            try
            {
                ESDImageProcessor.ESDWebService.ESDWebService service =
                 new ESDImageProcessor.ESDWebService.ESDWebService();

                service.Url = ESDImgProcessor.pWebserviceURL;

                Byte[] resultFile = service.DownloadContentFile(ESDImgProcessor.productID, ESDImgProcessor.productLine, path, localHash);
                if (resultFile != null)
                {
                    if (Directory.Exists(Path.GetDirectoryName(fullPath)) == false)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                    }

                    using (Stream stream = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                    {
                        stream.Write(resultFile, 0, resultFile.Length);

                        updated = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return updated;
        }

        /// <summary>
        /// Copies every file of root into targetPath, overwriting existing files, then recurses
        /// into each subfolder. If listing root fails for lack of access or a missing folder, the
        /// error is reported and that branch, subfolders included, is skipped; failures from
        /// File.Copy propagate to the caller.
        /// </summary>
        public static void CopyDirectoryTree(string root, string targetPath)
        {
           
            String[] files = null;

            try
            {
                if(!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                files = Directory.GetFiles(root);
            }
            catch (UnauthorizedAccessException e)
            {
                CSReportError.ReportError(e.Message);
            }
            catch (DirectoryNotFoundException e)
            {
                CSReportError.ReportError(e.Message);
            }

            if (files != null)
            {
                foreach (string f in files)
                {
                    string fileName = Path.GetFileName(f);
                    string destFile = Path.Combine(targetPath, fileName);
                    File.Copy(f, destFile, true);
                }

                DirectoryInfo rootDirs = new DirectoryInfo(root);

                DirectoryInfo[] directories = rootDirs.GetDirectories("*.*");

                foreach (DirectoryInfo d in directories)
                {
                    CopyDirectoryTree(d.FullName, targetPath + "\\" + d.Name);
                }
            }

            
        }

        /// <summary>
        /// Seeds the user Layouts and Graphics folders from the application's ThumbCache, each only
        /// when its target folder does not exist yet. Returns true exactly when the Graphics folder
        /// was absent, whether or not the copy succeeded, and false otherwise.
        /// </summary>
        public static bool CopyThumbnailCache()
        {
            string layoutsTargetPath = ESDImgProcessor.userFolder + "Layouts";
            string graphicsTargetPath = ESDImgProcessor.userFolder + "Graphics";
            String layoutsSourcePath = ESDImgProcessor.appFolder + "\\ThumbCache\\Layouts";
            String graphicsSourcePath = ESDImgProcessor.appFolder + "\\ThumbCache\\Graphics";
            if (Directory.Exists(layoutsTargetPath) == false)
            {
               
                try
                {
                    if (!Directory.Exists(layoutsTargetPath))
                    {
                        Directory.CreateDirectory(layoutsTargetPath);
                    }

                    CopyDirectoryTree(layoutsSourcePath, layoutsTargetPath);
                }
                catch (Exception e)
                {
                    CSReportError.ReportError("CopyThumbnailCache: Copy failed: Exception:" + e.Message);
                }

            }

            if (Directory.Exists(graphicsTargetPath) == false)
            {
                try
                {
                    if (!Directory.Exists(graphicsTargetPath))
                    {
                        Directory.CreateDirectory(graphicsTargetPath);
                    }

                    CopyDirectoryTree(layoutsSourcePath, layoutsTargetPath);
                    CopyDirectoryTree(graphicsSourcePath, graphicsTargetPath);
                }
                catch (Exception e)
                {
                    CSReportError.ReportError("CopyThumbnailCache: Copy failed: Exception:" + e.Message);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns only the outcome of the online update; the local seed copy is best effort and
        /// its errors are ignored.
        /// </summary>
        public static bool Contentsynchronization(string fileName)
        {
            
            // Copy from server image have not been downloaded.
            if (!File.Exists(fileName))
            {
                // The bundled copy sits at the same subpath under the application folder, found by
                // swapping the userFolder prefix for appFolder.
                String sourceFile = fileName.Replace(ESDImgProcessor.userFolder, ESDImgProcessor.appFolder);
                if (File.Exists(sourceFile))
                {
                    try
                    {
                        if (Directory.Exists(Path.GetDirectoryName(fileName)) == false)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                        }
                        File.Copy(sourceFile, fileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Runs even when the seed copy failed, so a missing file can still be fetched whole
            // from the service with a null local hash.
            return UpdateFileFromOnline(fileName);
        }
    }
}
