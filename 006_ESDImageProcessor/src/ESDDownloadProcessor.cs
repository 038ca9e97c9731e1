/*
 * Downloads thumbnail images and metadata from the ESD web service, falling back from the primary
 * URL to the secondary one when a call fails. ESDDownloadThumbnail is a per-file worker: it
 * fetches one missing image, stores it raw or decompressed through ESDDownloadProcessor, signals
 * completion, and removes its path from the shared ESDImgProcessor.downloadQueueList.
 * ESDDownloadProcessor also counts consecutive failed downloads in the static disConn field, which
 * a watchdog thread polls so it can raise a disconnect callback once. Connection probes, a
 * background thumbnail-count query and an asynchronous network diagnostic report their errors
 * through CSReportError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

using Welridex;
using zlib;

namespace ESDImageProcessor
{
    /// <summary>
    /// Holds one target path; pair the callback constructor with DownloadImageThread2 and the event
    /// constructor with DownloadImageThread, since each thread method uses only the field its own
    /// constructor sets.
    /// </summary>
    public class ESDDownloadThumbnail
    {
        protected ESDImgProcessor.DoImageUpdateCallback _imageUpdateCallback;
        private ManualResetEvent downloadEvent;

        private string thumbnailsCollection = string.Empty;
        public ESDDownloadThumbnail(string thumbCollFiles, ESDImgProcessor.DoImageUpdateCallback imageUpdateCallback)
        {
            thumbnailsCollection = thumbCollFiles;
            _imageUpdateCallback = imageUpdateCallback;
        }

        /// <summary>
        /// Thread body: if the image is missing, requests its path and writes the reply,
        /// decompressing it when the service marks it zipped. The existence check is repeated after
        /// the download so a file written meanwhile is not overwritten. The callback runs whether
        /// or not anything was downloaded, and the path is then removed from the shared queue under
        /// its lock so it can be queued again.
        /// </summary>
        public void DownloadImageThread2()
        {
            string localPath = ESDImgProcessor.userFolder;

            // The service path is the full local path without the userFolder prefix.
            string downloadPath = thumbnailsCollection.Replace(localPath, "");

            string extension = string.Empty;
            bool zip = false;

            string fullPath = thumbnailsCollection;

            if (!File.Exists(fullPath))
            {
                ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();

                byte[] data = downloadProcessor.DownloadImageFromWeb(downloadPath, ref extension, ref zip, ESDImgProcessor.productID);

                if (data != null)
                {
                    if (File.Exists(fullPath) == false)
                    {
                        if (zip)
                        {
                            downloadProcessor.UnCompressData(fullPath, data);
                        }
                        else
                        {
                            downloadProcessor.SaveImageDataToFile(fullPath, data);
                        }
                    }
                }
            }


            _imageUpdateCallback();


            // Delete 
            lock (ESDImgProcessor.downloadQueueList)
            {
                ESDImgProcessor.downloadQueueList.Remove(thumbnailsCollection);
            }

        }
        public ESDDownloadThumbnail(string thumbCollFiles, ManualResetEvent dwEvent)
        {
            thumbnailsCollection = thumbCollFiles;
            downloadEvent = dwEvent;
        }

        /// <summary>
        /// Same download steps as DownloadImageThread2, but completion is signalled by setting the
        /// event, which releases any waiting thread even when the download failed.
        /// </summary>
        public void DownloadImageThread()
        {
            string localPath = ESDImgProcessor.userFolder;

            string downloadPath = thumbnailsCollection.Replace(localPath, "");

            string extension = string.Empty;
            bool zip = false;

            string fullPath = thumbnailsCollection;

            if (!File.Exists(fullPath))
            {
                ESDDownloadProcessor downloadProcessor = new ESDDownloadProcessor();

                byte[] data = downloadProcessor.DownloadImageFromWeb(downloadPath, ref extension, ref zip, ESDImgProcessor.productID);

                if (data != null)
                {
                    if (File.Exists(fullPath) == false)
                    {
                        if (zip)
                        {
                            downloadProcessor.UnCompressData(fullPath, data);
                        }
                        else
                        {
                            downloadProcessor.SaveImageDataToFile(fullPath, data);
                        }
                    }
                }
            }

            downloadEvent.Set();

            // Delete 
            lock (ESDImgProcessor.downloadQueueList)
            {
                ESDImgProcessor.downloadQueueList.Remove(thumbnailsCollection);
            }
            

        }


    }


    public class ESDDownloadProcessor
    {

        public ESDDownloadProcessor()
        {
            
        }

        protected DisConnectCallback _disConnectCallback;

        private ManualResetEvent connEvent;

        /// <summary>
        /// Counts consecutive downloads in which both URLs threw; DownloadImageFromWeb caps it at
        /// 11 and resets it to 0 on any other outcome, and the watchdog fires once it is above 10.
        /// </summary>
        public static int disConn = 0;

        /// <summary>
        /// Set by GetThumbnailNumber from InitConnectionToServer when the count query fails.
        /// </summary>
        public static bool connSuccess = true;

        /// <summary>
        /// Raised when the server reports a new positive thumbnail count.
        /// </summary>
        public static bool clearCache = false;

        /// <summary>
        /// Arms the watchdog: the disconnect callback fires only while this is true, and firing
        /// clears it, so the callback runs once until ResetDisconnCount re-arms it.
        /// </summary>
        public static bool callback = false;

        /// <summary>
        /// Stops the watchdog loop at its next idle poll.
        /// </summary>
        public static bool endThread = false;

        public delegate void DisConnectCallback();

        /// <summary>
        /// Clears the failure count and re-arms the watchdog so a later run of failures can raise
        /// the callback again.
        /// </summary>
        public void ResetDisconnCount()
        {
            Interlocked.Exchange(ref disConn, 0);
            callback = true;
        }

        /// <summary>
        /// Stores the callback and starts the polling loop on a background STA thread, so the loop
        /// does not keep the process alive.
        /// </summary>
        public void StartWatchdisConnThread(DisConnectCallback disConnCallback)
        {
            _disConnectCallback = disConnCallback;
            callback = true;
            Thread thread = new Thread(WatchDisConnectThread);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public void EndWatchdisConnThread()
        {
            endThread = true;
        }

        /// <summary>
        /// Polls every 500 ms and leaves the loop only on a poll where the callback does not fire
        /// and endThread is set. The callback runs on this watchdog thread, not on the caller's.
        /// </summary>
        private void WatchDisConnectThread()
        {

            while (true)
            {
                Thread.Sleep(500);

                if (disConn > 10 && callback == true)
                {
                    callback = false;
                    _disConnectCallback();
                }
                else
                {
                    if (endThread)
                        break;
                } 
            }
        }


        /// <summary>
        /// Probes the primary URL with HelloWorld, then the secondary one if that throws; returns
        /// true when either answers, and reports each failure.
        /// </summary>
        public static bool InitConnectionToServer()
        {
            // Create a new instance of the Web service

            ESDImageProcessor.ESDWebService.ESDWebService service =
                new ESDImageProcessor.ESDWebService.ESDWebService();

            service.Url = ESDImgProcessor.pWebserviceURL;
            
            bool ret = false;

            try
            {
                service.HelloWorld();
                ret = true;
            }
            catch (Exception e)
            {
                CSReportError.ReportError("InitConnectionToServer: Connect to primary service failed: Exception:" + e.Message);
            }
            if (!ret)
            {
                service.Url = ESDImgProcessor.sWebserviceURL;
                try
                {
                    service.HelloWorld();
                    ret = true;
                }
                catch (Exception e)
                {
                    CSReportError.ReportError("InitConnectionToServer: Connect to secondary service failed: Exception:" + e.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// Runs the same probe on a new foreground thread and discards its result; being
        /// foreground, that thread keeps the process alive until the probe ends.
        /// </summary>
        public void InitConnectionToESDServer()
        {
            Thread thread = new Thread(MakeConnectionToServer);
            thread.Start();
        }

        /// <summary>
        /// Each read makes live service calls, primary then secondary HelloWorld. When both fail, a
        /// diagnostic starts asynchronously and the property returns false without waiting for it.
        /// </summary>
        public bool IsConnectedToServer
        {
            get
            {
                ESDImageProcessor.ESDWebService.ESDWebService service =
                  new ESDImageProcessor.ESDWebService.ESDWebService();

                service.Url = ESDImgProcessor.pWebserviceURL;

                bool ret = false;

                try
                {
                    service.HelloWorld();
                    ret = true;
                }
                catch (Exception e)
                {
                    CSReportError.ReportError("IsConnectedToServer: Connect to primary service failed: Exception:" + e.Message);
                }

                if (!ret)
                {
                    service.Url = ESDImgProcessor.sWebserviceURL;
                    try
                    {
                        service.HelloWorld();
                        ret = true;
                    }
                    catch (Exception e)
                    {
                        CSReportError.ReportError("IsConnectedToServer: Connect to secondary service failed: Exception:" + e.Message);
                    }
                }

                if (!ret)
                {
                    // Three checks in order, each run only if the previous one passed: a plain
                    // HTTP request to the primary URL, a ping of its host, and the HTTP request
                    // again. The first failure is reported with the network details and stops the
                    // rest.
                    Action diagnoseConnection = () =>
                    {
                        bool checksPassed = true;
                        WebRequest request = null;
                        WebResponse response = null;
                        if (checksPassed)
                        {
                            try
                            {
                                request = WebRequest.Create(ESDImgProcessor.pWebserviceURL);
                                response = request.GetResponse();
                            }
                            catch (Exception)
                            {

                                CSReportError.ReportError("ESD connection Diagnostic: No Internet Connection available");
                                ReportNetworkInfo();
                                checksPassed = false;
                            }
                            finally
                            {
                                if (response != null)
                                {
                                    response.Close();
                                }

                                response = null;
                                request = null;
                            }
                        }

                        if (checksPassed)
                        {
                            Uri uri = new Uri(ESDImgProcessor.pWebserviceURL);
                            PingReply pingReply;
                            // The ping targets only the host part of the primary URL, so it tests
                            // reachability apart from the web service itself.
                            using (Ping ping = new Ping())
                                pingReply = ping.Send(uri.Host);

                            if (pingReply.Status != IPStatus.Success)
                            {
                                CSReportError.ReportError(String.Format("ESD connection Diagnostic: Ping failed: {0}", pingReply.ToString()));
                                ReportNetworkInfo();
                                checksPassed = false;
                            }
                        }

                        if (checksPassed)
                        {
                            try
                            {
                                request = WebRequest.Create(ESDImgProcessor.pWebserviceURL);
                                response = request.GetResponse();
                            }
                            catch (Exception)
                            {
                                CSReportError.ReportError("ESD connection Diagnostic: HTTP request to primary web service failed");
                                ReportNetworkInfo();
                                checksPassed = false;
                            }
                            finally
                            {
                                if (response != null)
                                {
                                    response.Close();
                                }
                                response = null;
                                request = null;
                            }
                        }
                    };

                    // Delegate BeginInvoke runs the diagnostic on a thread-pool thread; its
                    // completion is never collected.
                    diagnoseConnection.BeginInvoke(null, null);
                    
                }

                return ret;
            }
        }

        /// <summary>
        /// Builds one multi-line report: the host's addresses, then for each adapter either its DNS
        /// suffix, DNS servers and gateways when it is up, or a single down line. With no network
        /// available only a short message is reported.
        /// </summary>
        private void ReportNetworkInfo()
        {
            string reportInfo;

            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                CSReportError.ReportError("ESD network info: No available network");
                return;
            }

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            reportInfo = "ESD network info:\r\n";

            reportInfo += "\tIP:\r\n";

            {
                string strHostName = Dns.GetHostName();

                IPHostEntry ipEntry = Dns.GetHostEntry(strHostName);

                IPAddress[] addr = ipEntry.AddressList;

                foreach (IPAddress ip in addr)
                {
                    reportInfo += String.Format("\t\t{0}\r\n", ip);
                }
            }

            reportInfo += "\tNetworks:\r\n";

            foreach (NetworkInterface adapter in adapters)
            {

                if (adapter.OperationalStatus == OperationalStatus.Up)
                {
                    reportInfo += String.Format("\t\tNetwork: [{0}]:\r\n", adapter.Name);

                    IPInterfaceProperties properties = adapter.GetIPProperties();

                    reportInfo += String.Format("\t\t\tDNS:[{0}]\r\n", properties.DnsSuffix);
                    foreach (IPAddress dns in properties.DnsAddresses)
                    {
                        reportInfo += String.Format("\t\t\t\t{0}\r\n", dns);
                    }

                    reportInfo += String.Format("\t\t\tGateway:\r\n");
                    foreach (GatewayIPAddressInformation gwAddr in properties.GatewayAddresses)
                    {
                        reportInfo += String.Format("\t\t\t\t{0}\r\n", gwAddr.Address);
                    }
                }
                else
                {
                    reportInfo += String.Format("\t\tNetwork: [{0}] is down\r\n", adapter.Name);
                }
            }

            CSReportError.ReportError(reportInfo);

        }

        /// <summary>
        /// Starts the count query on a background thread that sets connectionEvent when done; if
        /// the thread cannot be started, the event is set here so a waiter is not left blocked.
        /// </summary>
        public void GetThumbnailNumberFromServer(ManualResetEvent connectionEvent)
        {
            try
            {
                connEvent = connectionEvent;
                Thread thread = new Thread(GetThumbnailNumber);
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception)
            {
                connEvent.Set();
                
            }
           
            
        }

        /// <summary>
        /// Asks the primary URL for the product's thumbnail count. On failure num stays 0,
        /// connSuccess records whether either URL still answers, and the cached count is kept. A
        /// positive count that differs from thumNumPerDW replaces it and raises clearCache; for
        /// example, 40 cached and 60 returned stores 60 and sets clearCache. The event is set at
        /// the end in every case.
        /// </summary>
        private void GetThumbnailNumber()
        {
            ESDImageProcessor.ESDWebService.ESDWebService service =
                  new ESDImageProcessor.ESDWebService.ESDWebService();

            service.Url = ESDImgProcessor.pWebserviceURL;
            int num = 0;
            try
            {
                num = service.GetThumbnailsCount(ESDImgProcessor.productID, ESDImgProcessor.productLine);
            }
            catch (Exception e)
            {
                CSReportError.ReportError("GetThumbnailNumber: Connect to primary service failed: Exception:" + e.Message);
                connSuccess = InitConnectionToServer();
            }

            if (num != ESDImgProcessor.thumNumPerDW && num > 0)
            {
                                   
                ESDImgProcessor.thumNumPerDW = num;
                clearCache = true;
            }

            connEvent.Set();
        }


        private void MakeConnectionToServer()
        {
            InitConnectionToServer();
        }

        /// <summary>
        /// Tries the primary URL and, on a null result or an exception, switches to the secondary
        /// and tries once more; the secondary's result is returned as is. ext and zipped are filled
        /// by the service call.
        /// </summary>
        public byte[] DownloadImageFromWeb(string downLoadFileName, ref string ext, ref bool zipped, int productID)
        {
            int tryCount = 0;
            byte[] data = null;

            ESDImageProcessor.ESDWebService.ESDWebService service =
                  new ESDImageProcessor.ESDWebService.ESDWebService();

            service.Url = ESDImgProcessor.pWebserviceURL;

            while (true)
            {
                try
                {
                    data = service.DownloadImageData(productID, ESDImgProcessor.productLine, downLoadFileName, ref ext, ref zipped);
                }
                catch (Exception e)
                {
                    tryCount++;
                    CSReportError.ReportError("DownloadImageFromWeb Exception:" + e.ToString());
                }

               
                if (data == null && service.Url==ESDImgProcessor.pWebserviceURL)
                {
                    CSReportError.ReportError("Can't download from Url:" + ESDImgProcessor.pWebserviceURL + "  try Url:" + ESDImgProcessor.sWebserviceURL);
                    service.Url = ESDImgProcessor.sWebserviceURL;
                }
                else
                {
                    break;
                }
            }

            // tryCount reaches 2 only when both URLs threw, which counts as one failed download,
            // so 11 such downloads in a row lift disConn above 10 for the watchdog. Any other
            // outcome, even a null result without an exception, resets it to 0.
            if (tryCount == 2)
            {
                if (disConn < 11)
                    Interlocked.Increment(ref disConn);
            }
            else 
            {
                if (disConn > 0)
                Interlocked.Exchange(ref disConn, 0);
            }
            

            return data;
        }

        /// <summary>
        /// Sends the keys of downloadList and gets names and sizes back through the ref arrays; the
        /// name array has 20 slots, so the list must hold at most 20 keys. A positive count
        /// replaces the list contents, skipping repeated names, and sums the sizes: a returned 100
        /// and b 50 give 150. A zero count on the primary URL is retried once on the secondary.
        /// </summary>
        public int DownloadFileSize(Dictionary<String, int> downloadList, bool layOut)
        {
            int totalSize = 0;
            String[] fileNames;
            int[] fileSizes;
            fileNames = new String[20];
            fileSizes = new int[20];

            int index = 0;
            foreach (string key in downloadList.Keys)
            {
                fileNames[index++] = key;
            }

            ESDImageProcessor.ESDWebService.ESDWebService service =
                  new ESDImageProcessor.ESDWebService.ESDWebService();

            service.Url = ESDImgProcessor.pWebserviceURL;

            int ret = 0;
            while(true)
            {
                try
                {
                    ret = service.DownloadFileSize(0, ESDImgProcessor.productLine, ref fileNames, ref fileSizes, layOut);

                    if (ret > 0)
                    {
                        downloadList.Clear();
                        for (int i = 0; i < ret; i++)
                        {
                            if (!downloadList.ContainsKey(fileNames[i]))
                            {
                                downloadList.Add(fileNames[i], fileSizes[i]);
                                totalSize += fileSizes[i];
                            }
                            
                        }
                    }
                }
                catch (Exception e)
                {
                    CSReportError.ReportError("DownloadImageFromWeb Exception:" + e.ToString());
                }

                if (ret == 0 && service.Url == ESDImgProcessor.pWebserviceURL)
                {
                    service.Url = ESDImgProcessor.sWebserviceURL;

                }
                else
                    break;
            }
           

            return totalSize;
        }

        /// <summary>
        /// Reads the compressed bytes from memory in 2000-byte chunks and writes them through
        /// zlib's ZOutputStream into the target file, creating its folder first. Returns false on
        /// any exception.
        /// </summary>
        public bool UnCompressData(String targetImgFile, byte[] compressData)
        {
            bool ret = true;

            FileStream outfile = null;
            MemoryStream zipFile = null;
            ZOutputStream outZStream = null;

            try
            {
                string dirPath = Path.GetDirectoryName(targetImgFile);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                outfile = new System.IO.FileStream(targetImgFile, System.IO.FileMode.Create);
                outZStream = new zlib.ZOutputStream(outfile);
                zipFile = new System.IO.MemoryStream(compressData);
                byte[] buf = new byte[2000];
                int len;

                while ((len = zipFile.Read(buf, 0, buf.Length)) > 0)
                    outZStream.Write(buf, 0, len);
                outZStream.Flush();
            }
            catch (Exception e)
            {
                CSReportError.ReportError("GetGraphicFromWeb Exception:" + e.ToString());
                ret = false;
            }
            finally
            {
                // The zlib stream is closed before the file so its remaining output reaches the
                // file first.
                if (outZStream != null)
                {
                    outZStream.Close();
                }

                if (zipFile != null)
                {
                    zipFile.Close();
                }


                if (outfile != null)
                {
                    outfile.Close();
                    // A partly written image is removed, so the next existence check downloads it again.
                    if (!ret)
                        File.Delete(targetImgFile);
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes data only when the file does not exist yet; an existing file is left untouched
        /// and false is returned. A failed write deletes the partial file.
        /// </summary>
        public bool SaveImageDataToFile(String targetImgFile, byte[] data)
        {
            bool ret = false;
            if (!File.Exists(targetImgFile))
            {
                FileStream file = null;
                try
                {
                    
                    string dirPath = Path.GetDirectoryName(targetImgFile);
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    file = new FileStream(targetImgFile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    file.Write(data, 0, data.Length);
                    ret = true;
                }
                catch (Exception e)
                {
                    ret = false;
                    CSReportError.ReportError("SaveImageDataToFile Exception:" + e.ToString());
                }
                finally
                {
                    if (file != null)
                    {
                        file.Close();
                        if (!ret)
                            File.Delete(targetImgFile);
                    }
                }
            }
            return ret;
        }
                                                
                                                

    }
}
