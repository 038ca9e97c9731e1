/*
 * Checks a web update service for product updates, downloads an update installer on a background
 * worker and starts it, and keeps per-user settings and bookkeeping in the current-user registry.
 * A typical caller first asks GetUpdateIds for ids. That method checks whether the updater itself
 * has pending updates and, if so, queries the updater's own product instead. The caller turns an
 * id into an UpdateInfo with GetUpdateInfo, passes that UpdateInfo to Downloader.RunWorkerAsync,
 * and hands the local file to InstallUpdates. Optional updates use an offset product id and are
 * gated by a per-product first-update date and a registry list of optional ids already offered.
 * Failures are reported through CSReportError and become fallback values rather than exceptions.
 */
using System;
using System.Net;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;
using JalroZo.EllaRoUpdateService;
using Welridex;  // ReportError() belongs to this namespace.

namespace JalroZo
{
    /// <summary>
    /// Owns one service proxy and one BackgroundWorker for its lifetime. The settings properties
    /// read and write values under ApplicationRegistryPath, which must be set for them to reach a
    /// real key.
    /// </summary>
    public class ProductUpdater : IDisposable
    {
        /// <summary>
        /// CleanupOldFiles deletes installers in the temp folder whose last write is more than this
        /// many whole days old.
        /// </summary>
        const int MAX_DAYS_TEMP_FILES = 31;
        const int UPDATER_ID = 1009;    // This is Product ID for the updater itself..
        /// <summary>
        /// Added to a product id to form the id queried for optional updates; for example, product
        /// 42 is queried as 10042.
        /// </summary>
        const int OPTIONAL_UPDATE_MAGIC = 10000;

        /// <summary>
        /// These two names are appended to a base folder by plain string concatenation in
        /// GetTempFileFolder, so their leading backslashes act as the path separators.
        /// </summary>
        const string CompanyName = @"\\Telranix North America";
        const string ApplicationName = @"\\ProductUpdate";
        /// <summary>
        /// EnablereportError combines this with the user's Personal folder.
        /// </summary>
        const string ErrorFileName = @"ProductUpdateErrors.txt";

        /// <summary>
        /// Each optional update id already offered is stored here as a DWORD value named by the id
        /// and set to 1.
        /// </summary>
        const string REGKEY_OPTIONAL_UPDATE = @"Software\\Telranix North America\\ProductUpdate\\OptionalUpdateIDs";
        /// <summary>
        /// Each value is named by a product id and holds the OLE Automation date, as a string, of
        /// the first update check for that product.
        /// </summary>
        const string REGKEY_FIRST_UPDATE = @"Software\\Telranix North America\\ProductUpdate\\FirstUpdateDate";

        /// <summary>
        /// Runs DownloadUpdateFile on a worker thread; the argument must be an UpdateInfo, progress
        /// is reported as a percentage, and the result is a bool.
        /// </summary>
        public BackgroundWorker Downloader { get; private set; }
        /// <summary>
        /// Created in the constructor and shared by every service query below.
        /// </summary>
        private ProductUpdateService _updateService = null;

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER for the settings properties; SafeSetRegistryValue creates
        /// it on the first write.
        /// </summary>
        public string ApplicationRegistryPath { get; set; }

        public bool IsPromptUpdateCheck
        {
            get
            {
                // Stored as a DWORD; a missing key or value yields the default true passed to
                // SafeGetRegistryValue.
                return Convert.ToBoolean(SafeGetRegistryValue(@"Prompt Check for Updates", true));
            }

            set
            {
                SafeSetRegistryValue(@"Prompt Check for Updates", value, RegistryValueKind.DWord, true);
            }
        }

        public bool IsAutoCheck4Updates
        {
            get
            {
                return Convert.ToBoolean(SafeGetRegistryValue(@"Auto Check for Updates", true));
            }

            set
            {
                SafeSetRegistryValue(@"Auto Check for Updates", value, RegistryValueKind.DWord, true);
            }
        }

        public int AutoUpdateInterval
        {
            get
            {
                try
                {
                    // Stored as a DWORD with a default of 30; a value that cannot be converted is
                    // reported and also yields 30.
                    return Convert.ToInt32(SafeGetRegistryValue(@"Auto Check Update Interval", 30));
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("AutoUpdateInterval: " + ex.Message);
                }
                return 30;
            }

            set
            {
                SafeSetRegistryValue(@"Auto Check Update Interval", value, RegistryValueKind.DWord, true);
            }
        }

        public int LastUpdateId
        {
            get
            {
                try
                {
                    // Yields 0 until a value has been stored.
                    return Convert.ToInt32(SafeGetRegistryValue(@"Last Update ID", 0));
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("AutoUpdateInterval: " + ex.Message);
                }
                return 0;
            }

            set
            {
                SafeSetRegistryValue(@"Last Update ID", value, RegistryValueKind.DWord, true);
            }
        }

        public DateTime NextUpdateTime
        {
            get
            {
                try
                {
                    // The value is the OLE Automation date number written as a string; when it is
                    // missing, the empty default fails double.Parse, so the getter reports the
                    // error and returns DateTime.MinValue.
                    string updateInterval = Convert.ToString(SafeGetRegistryValue(@"Next Update Time", ""));
                    return DateTime.FromOADate(double.Parse(updateInterval));
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("NextUpdateTime: " + ex.Message);
                }
                return DateTime.MinValue;
            }

            set
            {
                // Written with the current culture's number format, which is the same format
                // double.Parse uses in the getter.
                SafeSetRegistryValue(@"Next Update Time", value.ToOADate().ToString(), RegistryValueKind.String, true);
            }
        }

        #region Constructor And Destructor

        public ProductUpdater()
        {
            _updateService = new ProductUpdateService();
            // Progress and cancellation are enabled because the download loop calls ReportProgress
            // and checks CancellationPending.
            Downloader = new BackgroundWorker();
            Downloader.WorkerReportsProgress = true;
            Downloader.WorkerSupportsCancellation = true;
            Downloader.DoWork += new DoWorkEventHandler(DownloadUpdateFile);
        }

        public void Dispose()
        {
            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal.
            Downloader.DoWork -= new DoWorkEventHandler(DownloadUpdateFile);
            Downloader.Dispose();
        }

        #endregion  // Constructor And Destructor

        #region Program Logic

        /// <summary>
        /// Decides from the existing local file whether to resume, treat the download as done, or
        /// restart, then streams the rest over HTTP in 512-byte chunks. The result is true only if
        /// the file was already complete or the bytes written add up to RemoteFileSize;
        /// cancellation or any exception gives false.
        /// </summary>
        private void DownloadUpdateFile(object sender, DoWorkEventArgs e)
        {
            FileStream localFile = null;
            Stream remoteFile = null;
            HttpWebResponse response = null;

            // Set first so that any exception before the end still leaves a false result.
            e.Result = false;       // Pseudo failed.

            try
            {
                // If the argument is not an UpdateInfo, the cast throws and the outer catch
                // reports it.
                UpdateInfo info = (UpdateInfo)e.Argument;
                BackgroundWorker downloader = sender as BackgroundWorker;
                long downloadPosition = 0;

                if (File.Exists(info.LocalFilename))
                {
                    // The comparison uses the sizes cached in UpdateInfo, normally filled by
                    // GetUpdateInfo, not a fresh read of the disk.
                    if (info.downloadedSize < info.RemoteFileSize)
                    {
                        // Continue the unfinished download.
                        localFile = File.OpenWrite(info.LocalFilename);
                        // The resume point is the current file length; for example, 2048 bytes on
                        // disk yields a range request starting at byte 2048.
                        downloadPosition = localFile.Length;
                        // OpenWrite opens at position 0, so seeking by Length from Current moves
                        // to the end and new bytes are appended.
                        localFile.Seek(downloadPosition, SeekOrigin.Current);
                    }
                    else if (info.downloadedSize == info.RemoteFileSize)
                    {
                        // We've done downloading this file.
                        throw new MivoTroNoErrorException();
                    }
                    else
                    {
                        // A local file larger than the remote one cannot be a valid partial
                        // download, so it is discarded and downloaded again.
                        File.Delete(info.LocalFilename);
                        localFile = new FileStream(info.LocalFilename, FileMode.Create);
                    }
                }
                else
                {
                    localFile = new FileStream(info.LocalFilename, FileMode.Create);
                }

                HttpWebRequest request = WebRequest.Create(info.RemoteFileURL) as HttpWebRequest;

                if (downloadPosition > 0)
                {
                    // Asks the server only for the bytes from downloadPosition onward.
                    request.AddRange((int)downloadPosition);
                }

                response = request.GetResponse() as HttpWebResponse;
                remoteFile = response.GetResponseStream();
                byte[] buffer = new byte[512];
                int count = remoteFile.Read(buffer, 0, buffer.Length);
                // Stops at end of stream or when CancelAsync was requested; a cancelled download
                // keeps its partial file, so a later run can resume from its length.
                while (count > 0 && !downloader.CancellationPending)
                {
                    localFile.Write(buffer, 0, count);
                    downloadPosition += count;
                    count = remoteFile.Read(buffer, 0, buffer.Length);
                    // The percentage counts resumed bytes too; for example, 5120 bytes of 10240
                    // reports 50.
                    downloader.ReportProgress((int)((double)downloadPosition / (double)info.RemoteFileSize * 100.00));
                }

                if (downloadPosition == info.RemoteFileSize)
                {
                    e.Result = true;
                }
                else
                {
                    e.Result = false;
                }
            }
            catch (MivoTroNoErrorException)
            {
                // The "no error" exception above is used only to jump here for a file that is
                // already complete.
                e.Result = true;
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("DownloadUpdateFile(): " + ex.Message);
                e.Result = false;
            }
            finally
            {
                // Closing the local file in all cases flushes partial data, so its length is the
                // correct resume point next time.
                if (remoteFile != null) remoteFile.Close();
                if (response != null) response.Close();
                if (localFile != null) localFile.Close();
            }
        }        

        #endregion Program Logic

        #region Interface with Web Service.
        
        public bool CheckinternetConnectivity()
        {
            try
            {
                _updateService.GetUpdateIds(UPDATER_ID, 1, 0, 0, 0);
                return true;
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("CheckinternetConnectivity(): " + ex.Message);
            }

            return false;
        }

        // This method returns strings like: 2:196690,196689
        public string GetUpdateIdsString(int nProductId, Version version)
        {
            // Returns the raw service reply unparsed, or null when the proxy is missing or the
            // call fails.
            if (_updateService != null)
            {
                try
                {
                    return _updateService.GetUpdateIds(nProductId, (ushort)version.Major, (ushort)version.Minor, (ushort)version.Build, (ushort)version.Revision);
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("GetUpdateIdsString(): " + ex.Message);
                }
            }
            return null;
        }

        public int[] GetUpdateIdsInternal(int nProductId, Version version)
        {
            // You may find the returned string as: "3:196690,196689,198888"
            // Here we will convert that string into int[].
            var realUpdateIds = new List<int>();    // use List to keep track of the ids.
            // Parses a "count:id,id" reply. A count of 0 returns an empty array without error. Ids
            // that fail to parse are skipped, and a mismatch with the count is only reported as a
            // warning. For example, "3:196690,x,198888" yields [196690, 198888] plus a warning.
            // Any malformed header empties the result.
            if (_updateService != null)
            {
                try
                {
                    string idsToParse = _updateService.GetUpdateIds(nProductId, (ushort)version.Major, (ushort)version.Minor, (ushort)version.Build, (ushort)version.Revision);
                    int colonPos = idsToParse.IndexOf(':');
                    if (0 > colonPos)
                    {
                        throw new MivoTroException("The return message from GetUpdateIds() doesn't contains colon.");
                    }

                    string strIdsCount = idsToParse.Substring(0, colonPos);

                    int idCount;
                    if (!int.TryParse(strIdsCount, out idCount))
                    {
                        throw new MivoTroException("The return message from GetUpdateIds() doesn't contains valid UpdateId count.");
                    }
                    if (0 > idCount)
                    {
                        throw new MivoTroException("The return message from GetUpdateIds() doesn't contains valid UpdateId count.");
                    }

                    if (0 == idCount)
                    {
                        throw new MivoTroNoErrorException();
                    }

                    string updateStr = idsToParse.Substring(colonPos + 1);
                    foreach (var realId in updateStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int id;
                        if (int.TryParse(realId, out id))
                        {
                            realUpdateIds.Add(id);
                        }
                        // Otherwise just ignore this update id.
                    }
                    if (idCount != realUpdateIds.Count)
                    {
                        CSReportError.ReportError("Warning: the UpdateIds count doesn't match the real count of Id entries.");
                    }
                }
                catch (MivoTroNoErrorException)
                {
                    // nothing to update.
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("GetUpdateIdsInternal(): " + ex.Message);
                    realUpdateIds.Clear();      // Ignore all update ids if parse error occurs. 
                }
            }
            return realUpdateIds.ToArray();
        }

        public int CheckForUpdaterUpdates(out Version version)
        {
            int retval = -1;
            version = new Version(0, 0, 0, 0);
            try
            {
                // Uses the file version of this assembly, not its assembly version; if the
                // attribute is absent, index 0 throws and the method returns -1.
                Assembly thisPlugin = Assembly.GetAssembly(typeof(ProductUpdater));
                AssemblyFileVersionAttribute va = (AssemblyFileVersionAttribute)thisPlugin.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)[0];
                version = new Version(va.Version);

                var ids = GetUpdateIdsInternal(UPDATER_ID, version);
                // The result is the number of pending updater updates, 0 when there are none, or
                // -1 when the version or the query fails.
                retval = ids.Length;
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("CheckForUpdaterUpdates(): " + ex.Message);
            }
            return retval;
        }

        // In any case GetUpdateIds() will return an array, whose length can be zero.
        public int[] GetUpdateIds(int nProductId, Version version)
        {
            try
            {
                // Order matters: old installers are cleaned up, then the updater's own updates are
                // checked. A failed check aborts with an empty array, and pending updater updates
                // replace the requested product.
                CleanupOldFiles();
                Version updaterVersion;
                int retval = CheckForUpdaterUpdates(out updaterVersion);
                if (0 > retval)
                {
                    throw new MivoTroException("Unable to verify Updater version number.");
                }
                else if (0 < retval)
                {
                    // ignore the passed-in nProductId and version.
                    // Instead we update updater itself first.
                    nProductId = UPDATER_ID;
                    version = updaterVersion;
                }

                // If the client application do have one update just installed, we count the first update date.
                // The reason behind this is to hold off the optinal update until 45 days after first update.
                IfThisIsFirstUpdateWriteRegKey(nProductId);
                return GetUpdateIdsInternal(nProductId, version);
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("GetUpdateIds(): " + ex.Message);
            }
            return new int[0];  // An empty array. 
        }

        public UpdateInfo GetUpdateInfo(int nUpdateId)
        {
            try
            {
                UpdateInfo updateInfo = new UpdateInfo();
                updateInfo.ID = nUpdateId;
                // The service returns the fields through out parameters and must echo back the
                // requested id.
                int nRet = _updateService.GetUpdateInfo(nUpdateId, out updateInfo.Name, out updateInfo.Description, out updateInfo.RemoteFileURL,
                    out updateInfo.BannerURL, out updateInfo.Severity, out updateInfo.Type);
                if (nRet != nUpdateId)
                {
                    throw new MivoTroException("Invalid Update ID from web service.");
                }

                // This makes an HTTP request for the remote length and checks the local file, so
                // GetUpdateInfo does network I/O.
                updateInfo.UpdateFileSizeInfo();        // Cache the file size.
                return updateInfo;
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("GetUpdateInfo(): " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns at most the first optional update id, and only once: after its info is fetched,
        /// the id is marked in the registry, so later calls for the same id report an error and
        /// return null.
        /// </summary>
        public UpdateInfo GetOptionalUpdateInfo(int nProductId, Version version)
        {
            try
            {
                // A product with no recorded first-update date is treated as past the waiting
                // period.
                if (IsLessThan45DaysSinceFirstUpdate(nProductId))
                {
                    throw new MivoTroNoErrorException("Too soon to bother user for money");
                }

                // Optional Update product id 
                nProductId += OPTIONAL_UPDATE_MAGIC;        // add the magic number to the root product id. for optional update.
                int[] updateIDs = this.GetUpdateIdsInternal(nProductId, version);
                if (1 > updateIDs.Length)
                {
                    throw new MivoTroNoErrorException("No optional updates");
                }

                int nUpdateId = updateIDs[0];

                // Optional update, get update info ready firstly.
                UpdateInfo nextUpdateInfo = GetUpdateInfo(nUpdateId);
                if (nextUpdateInfo == null)
                {
                    throw new MivoTroException("Get Optional UpdateInfo failed.");
                }

                if (IsOptionalUpdateIDAlreadyInRegistry(nUpdateId))
                {
                    throw new MivoTroException("Optional UpdateId already exist in registry.");
                }
                else
                {
                    if (!SetOptionalUpdateIDIntoRegistry(nUpdateId))
                    {
                        throw new MivoTroException("Failed to set Optional UpdateId in registry.");
                    }
                }

                return nextUpdateInfo;
            }
            catch (MivoTroNoErrorException)
            {
                // Do nothing. No Optinal Update available.
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("GetOptionalUpdate(): " + ex.Message);
            }
            return null;
        }

        #endregion // Interface with Web Service.

        #region Helper Functions

        /// <summary>
        /// Opens ApplicationRegistryPath for writing and creates it when it is missing and
        /// isCreateKey is true; errors are reported, not thrown.
        /// </summary>
        private void SafeSetRegistryValue(string name, object value, RegistryValueKind kind, bool isCreateKey)
        {
            RegistryKey subKey = null;
            try
            {
                subKey = Registry.CurrentUser.OpenSubKey(ApplicationRegistryPath, true);
                if (subKey == null && isCreateKey != false)
                {
                    subKey = Registry.CurrentUser.CreateSubKey(ApplicationRegistryPath);
                    if (subKey != null)
                    {
                        subKey.SetValue(name, value, kind);
                    }
                }
                else
                {
                    subKey.SetValue(name, value, kind);
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("SafeSetRegistryValue: " + name + ":" + ex.Message);
            }
            finally
            {
                if (subKey != null)
                {
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// Returns the stored value, or defaultValue when the key or value is missing or the read
        /// fails; callers convert the type.
        /// </summary>
        private object SafeGetRegistryValue(string name, object defaultValue)
        {
            RegistryKey subKey = null;
            try
            {
                subKey = Registry.CurrentUser.OpenSubKey(ApplicationRegistryPath);
                if (subKey != null)
                {
                    object value = subKey.GetValue(name, defaultValue);
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("SafeGetRegistryValue():" + name + ":" + ex.Message);
            }
            finally
            {
                if (subKey != null)
                {
                    subKey.Close();
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Deletes .exe files in the temp folder and its subfolders older than MAX_DAYS_TEMP_FILES
        /// whole days; a file 31 days and 23 hours old has Days = 31 and is kept. An exception
        /// stops the loop for the remaining files.
        /// </summary>
        public static void CleanupOldFiles()
        {
            string fileDir = GetTempFileFolder();
            // GetTempFileFolder returns an empty string on failure, which Directory.Exists
            // rejects, so cleanup is skipped.
            if (!Directory.Exists(fileDir))
            {
                return;
            }

            try
            {
                DirectoryInfo tempDir = new DirectoryInfo(fileDir);
                FileInfo[] fileList = tempDir.GetFiles("*.exe", SearchOption.AllDirectories);
                TimeSpan fileAge;
                foreach (FileInfo fi in fileList)
                {
                    fileAge = DateTime.Now - fi.LastWriteTime;
                    if (MAX_DAYS_TEMP_FILES < fileAge.Days)
                    {
                        // File created a month ago.
                        fi.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("CleanupOldFiles(): " + ex.Message);
            }
        }

        /// <summary>
        /// Prefers the local application data folder and falls back to the system temp path; the
        /// folder is created if needed and an empty string is returned on failure.
        /// UpdateInfo.LocalFilename builds its path from this.
        /// </summary>
        public static string GetTempFileFolder()
        {
            try
            {
                String tempDir = "";
                tempDir = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                if (!Directory.Exists(tempDir))
                {
                    tempDir = Path.GetTempPath();
                }
                tempDir = tempDir + CompanyName + ApplicationName;

                Directory.CreateDirectory(tempDir);
                return tempDir;
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("GetTempFileFolder(): " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the current time for the product only when no value exists yet, so the earliest
        /// date is kept across calls.
        /// </summary>
        public static void IfThisIsFirstUpdateWriteRegKey(int nProductId)
        {
            RegistryKey firstUpdateKey = null;
            try
            {
                firstUpdateKey = Registry.CurrentUser.OpenSubKey(REGKEY_FIRST_UPDATE, true);
                if (firstUpdateKey == null)
                {
                    firstUpdateKey = Registry.CurrentUser.CreateSubKey(REGKEY_FIRST_UPDATE);
                    if (firstUpdateKey != null)
                    {
                        firstUpdateKey.SetValue(nProductId.ToString(), DateTime.Now.ToOADate().ToString(), RegistryValueKind.String);
                    }
                }
                else
                {
                    object value = firstUpdateKey.GetValue(nProductId.ToString());
                    if (value == null)
                    {
                        firstUpdateKey.SetValue(nProductId.ToString(), DateTime.Now.ToOADate().ToString(), RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("IfThisIsFirstUpdateWriteRegKey(): " + ex.Message);
            }
            finally
            {
                if (firstUpdateKey != null)
                {
                    firstUpdateKey.Close();
                }
            }
        }

        public static bool IsLessThan45DaysSinceFirstUpdate(int nProductId)
        {
            bool retval = false;
            RegistryKey firstUpdateKey = null;
            try
            {
                firstUpdateKey = Registry.CurrentUser.OpenSubKey(REGKEY_FIRST_UPDATE, false);
                if (firstUpdateKey != null)
                {
                    object value = firstUpdateKey.GetValue(nProductId.ToString());
                    if (value != null)
                    {
                        string strDate = (string)value;
                        // The stored string is parsed back with the same culture it was written
                        // in; a parse failure is reported and the method returns false.
                        DateTime time = DateTime.FromOADate(double.Parse(strDate));
                        TimeSpan firstUpdateDuration = DateTime.Now - time;
                        // Compares whole days, so 44 days and 23 hours still counts as less than
                        // 45.
                        if (45 > firstUpdateDuration.Days)
                        {
                            // Little than 45 days since the first update.
                            retval = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("IsLessThan45DaysSinceFirstUpdate(): " + ex.Message);
            }
            finally
            {
                if (firstUpdateKey != null)
                {
                    firstUpdateKey.Close();
                }
            }

            return retval;
        }

        public static bool IsOptionalUpdateIDAlreadyInRegistry(int nUpdateId)
        {
            bool retval = false;
            RegistryKey registryKey = null;
            try
            {
                registryKey = Registry.CurrentUser.OpenSubKey(REGKEY_OPTIONAL_UPDATE, false);
                if (registryKey != null)
                {
                    object value = registryKey.GetValue(nUpdateId.ToString());
                    if (value != null)
                    {
                        // Assumes a DWORD written by SetOptionalUpdateIDIntoRegistry; only the
                        // value 1 counts as already offered, and any other type throws, is
                        // reported and gives false.
                        int nFlag = (int)value;
                        if (1 == nFlag)
                            retval = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("IsOptionalUpdateIDAlreadyInRegistry(): " + ex.Message);
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }

            return retval;
        }

        /// <summary>
        /// Creates the subkey if needed and returns true only after the value 1 has been written
        /// under the update id.
        /// </summary>
        public static bool SetOptionalUpdateIDIntoRegistry(int nUpdateId)
        {
            bool retval = false;
            RegistryKey registryKey = null;
            try
            {
                registryKey = Registry.CurrentUser.OpenSubKey(REGKEY_OPTIONAL_UPDATE, true);
                if (registryKey == null)
                {
                    registryKey = Registry.CurrentUser.CreateSubKey(REGKEY_OPTIONAL_UPDATE);
                }
                if (registryKey != null)
                {
                    registryKey.SetValue(nUpdateId.ToString(), 1, RegistryValueKind.DWord);
                    retval = true;
                }
            }
            catch (Exception ex)
            {
                CSReportError.ReportError("SetOptionalUpdateIDIntoRegistry(): " + ex.Message);
            }
            finally
            {
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }

            return retval;
        }

        /// <summary>
        /// Starts the installer with its own folder as the working directory and returns true once
        /// the process starts, without waiting for it to finish.
        /// </summary>
        public static bool InstallUpdates(string updatefile)
        {
            if (File.Exists(updatefile))
            {
                try
                {
                    Process p = new Process();
                    p.StartInfo.FileName = updatefile;
                    p.StartInfo.WorkingDirectory = Path.GetDirectoryName(updatefile);
                    p.Start();
                    return true;
                }
                catch (Exception ex)
                {
                    CSReportError.ReportError("InstallUpdates(): " + ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Enabling deletes any existing log first, so the new log starts empty; disabling leaves
        /// the file in place. Errors here go to Trace instead of CSReportError.
        /// </summary>
        public static void EnablereportError(bool bEnable)
        {
            try
            {
                string filename;

                // CSReportError reads this type of file from My Documents
                filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ErrorFileName);

                // we delete the file first
                if (!bEnable)
                {
                    CSReportError.InitializeCSReportError(filename, bEnable);
                }
                else
                {
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }

                    CSReportError.InitializeCSReportError(filename, bEnable);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("EnablereportError():" + ex.Message);
            }
        }

        #endregion  // Helper Functions.
    }
}
