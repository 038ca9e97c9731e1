/*
 * Holds one update's details from the service, plus lazily cached remote and local file sizes. A
 * size of -1 means unknown, and either size getter then calls UpdateFileSizeInfo, which sends an
 * HTTP request and checks the disk. The local path is derived from ID as "<temp folder>\<ID>.exe".
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Win32;
using JalroZo.EllaRoUpdateService;
using Welridex;  // ReportError() belongs to this namespace.

namespace JalroZo
{
    public class UpdateInfo
    {
        private long _remoteFileSize;
        private long _downloadedSize;

        public int ID { get; set; }
        public string Name;
        public string Description;
        public string RemoteFileURL;
        public string BannerURL;
        public ushort Severity;
        public ushort Type;
        private string _localFilename;

        public long RemoteFileSize
        {
            get
            {
                // -1 is both the initial value and the value after a failed request, so every read
                // after a failure tries the network again.
                if (-1 == _remoteFileSize)
                {
                    UpdateFileSizeInfo();
                }
                return _remoteFileSize;
            }
        }

        public long downloadedSize
        {
            get
            {
                if (-1 == _downloadedSize)
                {
                    UpdateFileSizeInfo();
                }
                return _downloadedSize;
            }
        }

        public UpdateInfo()
        {
            ID = -1;
            Name = string.Empty;
            _remoteFileSize = -1;
            _downloadedSize = -1;
        }

        public string LocalFilename
        {
            get
            {
                if (string.IsNullOrEmpty(_localFilename))
                {
                    // Cached on first use, so changing ID afterwards does not change the path; an
                    // unset ID of -1 gives "-1.exe".
                    _localFilename = Path.Combine(ProductUpdater.GetTempFileFolder(), string.Format("{0}.exe", ID));
                }
                return _localFilename;
            }
        }

        public void UpdateFileSizeInfo()
        {
            if (!string.IsNullOrEmpty(RemoteFileURL))
            {
                HttpWebResponse response = null;
                try
                {
                    HttpWebRequest request = WebRequest.Create(RemoteFileURL) as HttpWebRequest;
                    response = request.GetResponse() as HttpWebResponse;
                    // ContentLength is -1 when the server sends no length, which leaves the size
                    // unknown.
                    _remoteFileSize = response.ContentLength;
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("UpdateFileSizeInfo(): " + ex.Message);
                    _remoteFileSize = -1;
                }
                finally
                {
                    if (response != null)
                    {
                        response.Close();
                    }
                }
            }

            if (!string.IsNullOrEmpty(LocalFilename))
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(LocalFilename);
                    if (!fileInfo.Exists)
                    {
                        // A missing file counts as 0 bytes downloaded, so DownloadUpdateFile
                        // starts from the beginning.
                        _downloadedSize = 0;
                    }
                    else
                    {
                        _downloadedSize = fileInfo.Length;
                    }
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("UpdateFileSizeInfo(): " + ex.Message);
                    _downloadedSize = -1;
                }
            }
        }
    }
}
