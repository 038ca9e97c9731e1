using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Threading;
using System.Windows.Forms;

using UserExperience.Properties;
using UserExperience.WebService;

using ICSharpCode.SharpZipLib.Zip;

namespace UserExperience
{
    /// <summary>
    /// Drains the shared event queue into local log files and uploads full or leftover files to the
    /// web service. A file is deleted only after the server names it in its reply, so unsent data
    /// stays on disk for the next session.
    /// </summary>
    class UserExperienceProcessor
    {
        private string userID;
        private Guid instanceID;
        private int productID;
        private string productVersion;
        private string localUserPath;
        /// <summary>
        /// Filled once per sign-in with OS, hardware, display and rating packages.
        /// CreateLogFileBinary appends them only to the file opened for the sign-in event.
        /// </summary>
        List<DataPackage> userInfoList = new List<DataPackage>();
        /// <summary>
        /// Holds bare file names, not paths, that have been handed to the web service.
        /// WebServiceDeleteFile deletes only names found here, so a server reply naming any other
        /// file has no effect.
        /// </summary>
        List<string> wsCallFileList = new List<string>();

        // Constructor
        public UserExperienceProcessor(int pID, string pVer, Guid iID)
        {
            productID = pID;
            productVersion = pVer;
            instanceID = iID;
            // Each product ID gets its own log folder. VerifyUserInfo stores the user file one
            // level up, so all products for the same Windows user share one user ID.
            localUserPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                            + "\\Example Vendor\\UElog\\" + pID.ToString();
        }

        // Start Process
        public void Start()
        {
            // This is still non-null after the loop, because the loop can only be left through the
            // break that follows a SignOut package.
            DataPackage dPack = null;
            // The loop polls every 100 ms instead of blocking. It ends only once a SignOut package
            // has been dequeued and logged, so the sign-out event is always written before Start
            // returns.
            while (true)
            {
                if (UserExperienceRecorder.syncPackageQueue.Count > 0)
                {
                    // Event the sign out is included in the queue
                    // as well, then this while loop will stop
                    dPack = (DataPackage)UserExperienceRecorder.syncPackageQueue.Dequeue();
                    LogEvent(dPack);
                    // Sign-out is still logged and goes through the normal append path before the
                    // loop stops.
                    if (dPack.eventType == ((int)EventType.SignOut))
                        break;
                }
                else
                    System.Threading.Thread.Sleep(100);
            }

            // Before End, there might be some files not sending yet
            if (wsCallFileList.Count > 0)
            {
                // The async upload callbacks may still be pending. This short wait gives them a
                // chance to delete confirmed files. Files not confirmed by then stay on disk and
                // are sent again at the next sign-in.
                System.Threading.Thread.Sleep(500);
            }

            // Wakes the thread that queued the sign-out package and is waiting for logging to
            // finish.
            dPack.syncEventHandle.Set();
        }

        //---------------------------------------- 
        // Private Static Function -- Log Event
        //----------------------------------------
        private void LogEvent(DataPackage dataPack)
        {
            //// The first item in data
            int dataType = dataPack.eventType;
            byte[] blockData = null;

            // Create the block data
            blockData = CreateBlockBinaryData(dataPack); 
            // If the block cannot be built, the event is dropped without touching any log file.
            if (blockData == null)
            {
                return;
            }

            // The order matters here. The user ID must be known before any header is built or
            // compared, and userInfoList must be filled before CreateLogFileBinary is called with
            // startUp true. Leftover files are sent before the new file exists, so the new sign-in
            // file is not uploaded right away.
            if (dataType == ((int)EventType.SignIn))
            {
                // Verify UserInfo
                userID = VerifyUserInfo();

                // Get Current OS, Hardware, Display and Rating Info 
                GetOSHardWareInfo();

                // For Startup there are some log event happends before signin,
                // we need to write them to log files first
                StartupLogEvent(dataPack);

                // Create the log and insert the data pack
                CreateLogFileBinary(blockData, true);
            }
            else
            {
                // Every event other than sign-in goes into the newest .dat file, or starts a new
                // file when the header differs or the file is full.
                CommonLogEventBinary(blockData);
            }
        }

        //-------------------------------------------------------------- 
        // Private Function -- 
        // For Startup we need to write logfile first before signin
        //--------------------------------------------------------------
        private void StartupLogEvent(DataPackage dataPack)
        {
            string fileType = string.Empty;
            List<string> binFileList;
            try
            {
                // Create Log File Folder if it doesn't exist
                if (!Directory.Exists(localUserPath))
                {
                    Directory.CreateDirectory(localUserPath);
                }

                fileType = "*.dat";
                binFileList = new List<string>(Directory.GetFiles(localUserPath, fileType));

                // Only the newest 15 files are meant to be kept. Names are yyyyMMddHHmmss
                // timestamps, so an ascending sort puts the oldest first, and the oldest are the
                // ones deleted.
                if (binFileList.Count > Constants.logFileNumberLimit)
                {
                    // This is getting very strange, but
                    // sometimes the log file cleaner cannot clean files
                    // for some reason (could be some handle exceptions),
                    // causing there are too many logs files in the log folder,
                    // to avoid this, we just simply remove some logs files
                    // from the list if there are too many
                    binFileList.Sort();
                    for (int k = binFileList.Count - Constants.logFileNumberLimit; k > 0; k--)
                    {
                        // A failed delete is ignored. The name is still dropped from the list, so
                        // that file is not sent in this pass.
                        try { File.Delete(binFileList[0]); }
                        catch (Exception ed) { }
                        binFileList.RemoveAt(0);
                    }
                }

                // Uploads are asynchronous. Each file is deleted later by WebServiceCallBack, only
                // once the server confirms it.
                if (Constants.zipFormat)
                {
                    SendZippedLogFile(binFileList);
                }
                else
                {
                    foreach (string logFile in binFileList)
                    {
                        SendLogFile(logFile);
                    }
                }
            }
            catch (Exception eStart)
            {
            }
        }

        //--------------------------------------- 
        // Private Function -- Verify User
        //---------------------------------------
        private string VerifyUserInfo()
        {
            string userID = string.Empty;
            // Takes the parent folder of localUserPath, including its trailing backslash. For
            // example, ...\UElog\7 becomes ...\UElog\<UserName>.dat.
            string userFileName = localUserPath.Substring(0, localUserPath.LastIndexOf('\\') + 1)
                                    + Environment.UserName + ".dat";
            // CheckUserInfo returns false when the file already exists, so this branch reads an
            // existing ID.
            if (CheckUserInfo(userFileName) == false)
            {
                // If the file exists, then get userID from the file
                userID = GetUserIDFromFile(userFileName);
            }

            // If the file doesn't exist or the userID is null or empty
            // We need to regenerate the userID
            if (String.IsNullOrEmpty(userID))
            {
                // A GUID in its default "D" form is 36 characters. In UTF-8 that is 36 bytes,
                // which is the exact length GetUserIDFromFile accepts and the width of the UserID
                // field in the binary header.
                userID = Guid.NewGuid().ToString();

                // Save File
                UTF8Encoding utf8Coding = new UTF8Encoding();
                byte[] uiByteArray = utf8Coding.GetBytes(userID);
                // The file is overwritten, so a corrupt or wrong-length file is replaced by the
                // new ID.
                SaveUserInfoToFile(uiByteArray, userFileName);
            }

            return userID;
        }

        //--------------------------------------- 
        // Private Static Function --  Get OS and Hardware Info
        //---------------------------------------
        private void GetOSHardWareInfo()
        {
            string[] osInfo = new string[4];
            GetSystemInformation.GetOSVersionInfo(ref osInfo[0], ref osInfo[1],
                                                  ref osInfo[2], ref osInfo[3]);
            // The four OS values become event IDs 500 to 503. They are added even when empty,
            // unlike the hardware and rating values below.
            for (int i = 0; i < osInfo.Length; ++i)
            {
                DataPackage dp = new DataPackage();
                dp.eventDateTime = DateTime.Now;
                dp.eventType = (int)EventType.OSInformation;
                dp.eventID = Constants.osNameEventID + i;
                dp.eventMessage = osInfo[i];
                userInfoList.Add(dp);
            }


            // If some information in the hardware info is empty, it means  
            // current OS user has no administration authority to get those 
            // information
            string[] hardInfo = new string[12];
            // Slots 0 to 6 hold hardware values and slots 7 to 11 hold display values. Their event
            // IDs run from 510 to 521.
            GetSystemInformation.GetHardwareInfo(ref hardInfo[0], ref hardInfo[1],
                                                 ref hardInfo[2], ref hardInfo[3],
                                                 ref hardInfo[4], ref hardInfo[5],
                                                 ref hardInfo[6]);
            GetSystemInformation.GetDisplayInfo(ref hardInfo[7], ref hardInfo[8],
                                                ref hardInfo[9], ref hardInfo[10],
                                                ref hardInfo[11]);
            for (int i = 0; i < hardInfo.Length; ++i)
            {
                // Empty values are skipped. The comment above gives missing administrator rights
                // as one cause.
                if (!string.IsNullOrEmpty(hardInfo[i]))
                {
                    DataPackage dp = new DataPackage();
                    dp.eventDateTime = DateTime.Now;
                    dp.eventType = (int)EventType.HardWareInformation;
                    dp.eventID = Constants.hwCPUEventID + i;
                    dp.eventMessage = hardInfo[i];
                    userInfoList.Add(dp);
                }
            }

            string[] rateInfo = new string[2];
            // The two rating values map to event IDs 530 and 531.
            GetSystemInformation.GetSystemRating(ref rateInfo[0], ref rateInfo[1]);
            for (int i = 0; i < rateInfo.Length; ++i)
            {
                if (!string.IsNullOrEmpty(rateInfo[i]))
                {
                    DataPackage dp = new DataPackage();
                    dp.eventDateTime = DateTime.Now;
                    dp.eventType = (int)EventType.RateInformation;
                    dp.eventID = Constants.rateSysEventID + i;
                    dp.eventMessage = rateInfo[i];
                    userInfoList.Add(dp);
                }
            }
        }

        //--------------------------------------- 
        // Private Static Function -- Check User
        //---------------------------------------
        private bool CheckUserInfo(string userInfoFile)
        {
            // The result is inverted: true means the user file does not exist, or that the check
            // failed. Either way the caller generates a new ID.
            bool bRet = true;

            // Get Directory Name
            string userFolder = Path.GetDirectoryName(userInfoFile);

            try
            {
                // Create UserInfo Folder if it does not exist
                if (!Directory.Exists(userFolder))
                {
                    Directory.CreateDirectory(userFolder);
                }

                // If the user info file exists, the userID can be read from it
                if (File.Exists(userInfoFile))
                {
                    bRet = false;
                }
            }
            catch (Exception ex)
            {
            }

            return bRet;
        }
        //--------------------------------------- 
        // Private Static Function --  Get UserID from external Source
        //---------------------------------------
        private string GetUserIDFromFile(string userInfoFile)
        {
            string userIDStr = string.Empty;
            FileStream fileIn = null;
            BinaryReader binReader = null;
            byte[] uiByteArray = null;

            FileInfo fInfo = new FileInfo(userInfoFile);
            // Only a file of exactly 36 bytes is read. Any other length returns an empty string,
            // which makes VerifyUserInfo generate and save a new ID.
            if (fInfo.Length == Constants.userIDLength)
            {
                try
                {
                    uiByteArray = new byte[Constants.userIDLength];
                    fileIn = new FileStream(userInfoFile, FileMode.Open, FileAccess.Read);
                    binReader = new BinaryReader(fileIn);
                    binReader.Read(uiByteArray, 0, Constants.userIDLength);
                    userIDStr = Encoding.UTF8.GetString(uiByteArray, 0, Constants.userIDLength);
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    if (binReader != null)
                        binReader.Close();
                    if (fileIn != null)
                         fileIn.Close();
                }
            }

            return userIDStr;
        }

        //--------------------------------------- 
        // Private Static Function -- Save UserInfo
        //---------------------------------------
        private void SaveUserInfoToFile(byte[] uiByteArray, string userInfoFile)
        {
            FileStream fileOut = null;
            BinaryWriter binWriter = null;
            try
            {
                // No matter the file exists or not, we need to override it because
                // the userID might be invalid
                fileOut = new FileStream(userInfoFile, FileMode.Create);
                binWriter = new BinaryWriter(fileOut);
                binWriter.Write(uiByteArray);
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (binWriter != null)
                    binWriter.Close();
                if (fileOut != null)
                    fileOut.Close();
            }
        }

        //--------------------------------------- 
        // Private Static Function -- Log Event
        //---------------------------------------
        private void CommonLogEventXml(DataPackage dataPack)
        {
            // The XML path below is an alternative log format. LogEvent itself writes only the
            // binary .dat files.
            bool headerValid = false;

            string fileType = "*.xml";
            string[] oldFiles = Directory.GetFiles(localUserPath, fileType);
            if (oldFiles.Length > 0)
            {
                Array.Sort(oldFiles);
                // Timestamp names sort chronologically, so the last entry is the newest file.
                string logFile = oldFiles[oldFiles.Length - 1];

                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    using (XmlTextReader xTextReader = new XmlTextReader(logFile))
                    {
                        xTextReader.WhitespaceHandling = WhitespaceHandling.None;
                        // DTD processing is prohibited, so a log file that carries a DTD fails to
                        // load instead of being processed.
                        xTextReader.DtdProcessing = DtdProcessing.Prohibit;
                        xmlDoc.Load(xTextReader);
                    }

                    // The log file must includs <EventData> node
                    XmlNode xLogNode = xmlDoc.SelectSingleNode("LogEventData");
                    if (xLogNode != null)
                    {
                        XmlElement xBlockNode = CreateBlockXml(dataPack, xmlDoc);
                        FileInfo fInfo = new FileInfo(logFile);
                        // The limit is 32 KB (32768). The new block's character count is added to
                        // the file's byte count as an estimate.
                        if ((fInfo.Length + xBlockNode.InnerXml.Length) < Constants.logFileSizeLimit)
                        {
                            headerValid = CompareHeaderXml(xmlDoc);
                            if (headerValid)
                            {
                                xLogNode.AppendChild(xBlockNode);
                                xmlDoc.Save(logFile);
                            }
                            else
                            {
                                // The existing log file has a different header,
                                // we need to create a new one
                                CreateLogFileXml(dataPack, false);
                            }
                        }
                        else
                        {
                            // If the log file size is larger than 32k
                            // we need to send it first before insert new data
                            SendLogFile(logFile);

                            // The full file is only queued for upload here, so new data always
                            // goes into a fresh file.
                            CreateLogFileXml(dataPack, false);
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
            else
            {
                CreateLogFileXml(dataPack, false);
            }
        }
        //--------------------------------------- 
        // Private Function -- Create Testing
        //---------------------------------------
        private void CreateLogFileXml(DataPackage dataPack, bool startUp)
        {
            // Write logInfo to xml file
            string logFile = localUserPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml";
            XmlDocument xmlDoc = new XmlDocument();

            // Create Xml Processing Instruction
            XmlProcessingInstruction xPI = xmlDoc.CreateProcessingInstruction(Constants.xmlTarget,
                                           Constants.xmlPIData);
            xmlDoc.AppendChild(xPI);
            
            // Create header
            XmlElement logEventData = CreateHeaderXml(logFile, xmlDoc);
            // Create block
            XmlElement eventDataBlock = CreateBlockXml(dataPack, xmlDoc);

            if (logEventData != null && eventDataBlock != null)
            {
                logEventData.AppendChild(eventDataBlock);
                // On sign-in, the cached OS, hardware and rating blocks follow the triggering
                // event in the same file.
                if (startUp)
                {
                    // If this is the first time we save log file, we need to
                    // include those user and OS and hardware info
                    if (startUp)
                    {
                        foreach (DataPackage pack in userInfoList)
                        {
                            eventDataBlock = CreateBlockXml(pack, xmlDoc);
                            if (eventDataBlock != null)
                            {
                                logEventData.AppendChild(CreateBlockXml(pack, xmlDoc));
                            }
                        }
                    }                    
                }


                // The root is attached last, after all of its children have been added.
                xmlDoc.AppendChild(logEventData);

                // Save
                try
                {
                    xmlDoc.Save(logFile);
                }
                catch (Exception es)
                {
                }
            }
        }

        //--------------------------------------- 
        // Private Function -- Compare Header
        //---------------------------------------
        private bool CompareHeaderXml(XmlDocument xDoc)
        {
            // Every header field must match the current session. Any missing node, mismatch or
            // parse error returns false, which makes the caller start a new file.
            try
            {
                // userID
                string xUserID = "/LogEventData/UserID";
                XmlNode xUserIDNode = xDoc.SelectSingleNode(xUserID);
                if (xUserIDNode == null)
                {
                    return false;
                }
                else
                {
                    if (xUserIDNode.InnerText != userID)
                    {
                        return false;
                    }
                }

                // productID
                string xProductID = "/LogEventData/ProductID";
                XmlNode xProductIDNode = xDoc.SelectSingleNode(xProductID);
                if (xProductIDNode == null)
                {
                    return false;
                }
                else
                {
                    // ProductID is stored as decimal text. Text that is not a number throws, and
                    // the catch below turns that into false.
                    int iPID = Convert.ToInt32(xProductIDNode.InnerText);
                    if (iPID != productID)
                    {
                        return false;
                    }
                }

                // productVersion
                string xProductVersion = "/LogEventData/ProductVersion";
                XmlNode xProductVersionNode = xDoc.SelectSingleNode(xProductVersion);
                if (xProductVersionNode == null)
                {
                    return false;
                }
                else
                {
                    if (xProductVersionNode.InnerText != productVersion)
                    {
                        return false;
                    }

                }

                // instanceID
                string xInstanceID = "/LogEventData/InstanceID";
                XmlNode xInstanceIDNode = xDoc.SelectSingleNode(xInstanceID);
                if (xInstanceIDNode == null)
                {
                    return false;
                }
                else
                {
                    if (xInstanceIDNode.InnerText != instanceID.ToString())
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        //--------------------------------------- 
        // Private Function -- Create Header XML
        //---------------------------------------
        private XmlElement CreateHeaderXml(string logFile, XmlDocument xDoc)
        {
            XmlElement logEventData = null;
            try
            {
                // LogEventData
                logEventData = xDoc.CreateElement("LogEventData");
                XmlAttribute attr = xDoc.CreateAttribute("author");
                // This marker is the same text that CompareHeaderBinary checks in the binary
                // header.
                attr.Value = "Telranix";
                logEventData.SetAttributeNode(attr);

                // CreationTime
                XmlElement creationTime = xDoc.CreateElement("CreationTime");
                // The format is fixed, so the text does not depend on the machine's culture
                // settings.
                creationTime.InnerText = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

                // LogFile
                XmlElement logFileName = xDoc.CreateElement("LogFile");
                logFileName.InnerText = Path.GetFileName(logFile);

                // UserID
                XmlElement xUserID = xDoc.CreateElement("UserID");
                xUserID.InnerText = userID;

                // ProductID
                XmlElement xProductID = xDoc.CreateElement("ProductID");
                xProductID.InnerText = productID.ToString();

                // ProductVersion
                XmlElement xProductVersion = xDoc.CreateElement("ProductVersion");
                xProductVersion.InnerText = productVersion;

                // InstanceID
                XmlElement xInstanceID = xDoc.CreateElement("InstanceID");
                xInstanceID.InnerText = instanceID.ToString();

                // LogFile is appended before CreationTime, even though it is created after it.
                logEventData.AppendChild(logFileName);
                logEventData.AppendChild(creationTime);
                logEventData.AppendChild(xUserID);
                logEventData.AppendChild(xProductID);
                logEventData.AppendChild(xProductVersion);
                logEventData.AppendChild(xInstanceID);
            }
            catch (Exception eNull)
            {
                return null;
            }

            return logEventData;
        }

        //--------------------------------------- 
        // Private Function -- Create Block XML
        //---------------------------------------
        private XmlElement CreateBlockXml(DataPackage dataPack, XmlDocument xDoc)
        {
            // Create EventDataBlock
            XmlElement eventDataBlock = null;
            try
            {
                eventDataBlock = xDoc.CreateElement("EventDataBlock");

                // EventTime
                XmlElement eventTime = xDoc.CreateElement("EventDateTime");

                //ask to change the date time to US time format
                eventTime.InnerText = dataPack.eventDateTime.ToString("MM/dd/yyyy HH:mm:ss");

                // EventType                    
                XmlElement eventType = xDoc.CreateElement("EventType");
                eventType.InnerText = dataPack.eventType.ToString();

                // EventID
                XmlElement eventID = xDoc.CreateElement("EventID");
                eventID.InnerText = dataPack.eventID.ToString();

                eventDataBlock.AppendChild(eventTime);
                eventDataBlock.AppendChild(eventType);
                eventDataBlock.AppendChild(eventID);

                // If some data need to be saved, like Machine Info, NETVerion, etc
                if (!string.IsNullOrEmpty(dataPack.eventMessage))
                {
                    // EventMessage                    
                    XmlElement eventMessage = null;
                    eventMessage = xDoc.CreateElement("EventMessage");
                    eventMessage.InnerText = dataPack.eventMessage;

                    eventDataBlock.AppendChild(eventMessage);
                }
            }
            catch (Exception eBlock)
            {
                // Callers treat a null block as "do not write this event".
                return null;
            }

            return eventDataBlock;
        }

        //--------------------------------------------------------------- 
        // Private Function -- For Exceptions, Do Log with Binary Mode
        //---------------------------------------------------------------
        private void CommonLogEventBinary(byte[] blockData)
        {
            bool bRet = false;
            // Check the latest log file header
            // If the header contains the same info
            // then add the block into the log file
            // else
            //     we need to create a new log file for this

            string fileType = "*.dat";
            string[] oldFiles = Directory.GetFiles(localUserPath, fileType);
            if (oldFiles.Length > 0)
            {
                Array.Sort(oldFiles);
                string logFile = oldFiles[oldFiles.Length - 1];
                FileInfo fInfo = new FileInfo(logFile);
                // A block is appended only while the file stays under 32768 bytes. For example, a
                // 32750-byte file plus a 22-byte block (22 being the smallest block) starts a new
                // file.
                if ((fInfo.Length + blockData.Length) < Constants.logFileSizeLimit)
                {
                    // Appending needs an identical header. A new sign-in (new user ID) or a new
                    // instance ID therefore starts a new file.
                    bRet = CompareHeaderBinary(logFile);
                    if (bRet)
                    {
                        AppendBlockData(logFile, blockData);
                    }
                    else
                    {
                        // The existing log file has a different header,
                        // we need to create a new one
                        CreateLogFileBinary(blockData, false);
                    }
                }
                else
                {
                    // If the log file size is larger than 32k
                    // we need to send it first before insert new data
                    SendLogFile(logFile);
                    
                    CreateLogFileBinary(blockData, false);
                }
            }
            else
            {
                CreateLogFileBinary(blockData, false);
            }
        }

        //------------------------------------- 
        // Private Function -- Create Testing
        //-------------------------------------
        private void CreateLogFileBinary(byte[] blockData, bool startUp)
        {
            string logFile;
            byte[] headerBytes = null;
            FileStream fileOut = null;
            BinaryWriter binWriter = null;
            try
            {
                // 120 = 10 + 36 + 4 + 20 + 36 + 14 (reserved);
                // foreach = fileID, userID, productID, productVersion, instanceID;
                headerBytes = CreateHeaderBinaryData();
                // Only a null header stops the file from being created. CreateHeaderBinaryData
                // returns the partly filled array when a copy fails.
                if (headerBytes == null)
                {
                    return;
                }

                // Write logInfo to log file
                // Notes: Use binary format for faster I/O process
                // A name already taken in this second moves on a second, so no file is replaced.
                DateTime stamp = DateTime.Now;
                while (File.Exists(logFile = localUserPath + "\\" + stamp.ToString("yyyyMMddHHmmss") + ".dat"))
                    stamp = stamp.AddSeconds(1);
                fileOut = new FileStream(logFile, FileMode.Create);
                binWriter = new BinaryWriter(fileOut);

                // Write Block Header
                binWriter.Write(headerBytes);                 
                binWriter.Write(blockData);
                
                // On sign-in, the OS, hardware and rating blocks follow the sign-in block. If one
                // of them fails to build, the rest are skipped, but the finally still closes the
                // file.
                if (startUp)
                {
                    foreach (DataPackage pack in userInfoList)
                    {
                        blockData = CreateBlockBinaryData(pack);
                        if (blockData == null)
                        {
                            return;
                        }
                        binWriter.Write(blockData);
                    }
                }
            }
            catch (Exception eCreate)
            {
            }
            finally
            {
                if (binWriter != null)
                    binWriter.Close();
                if (fileOut != null)
                    fileOut.Close();
            }
        }

        //------------------------------------- 
        // Private Function -- Append Log
        //-------------------------------------
        private void AppendBlockData(string logFile, byte[] blockData)
        {
            FileStream fileOut = null;
            BinaryWriter binWriter = null;
            try
            {
                // FileMode.Append adds to the end only. The header and the existing blocks stay as
                // they are.
                fileOut = new FileStream(logFile, FileMode.Append, FileAccess.Write);
                binWriter = new BinaryWriter(fileOut);
                binWriter.Write(blockData);
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (binWriter != null)
                    binWriter.Close();
                if (fileOut != null)
                    fileOut.Close();
            }
        }

        //----------------------------------------------------- 
        // Private Function -- Compare Header in Binary mode
        //-----------------------------------------------------
        private bool CompareHeaderBinary(string logFile)
        {
            // 120 = 10 + 36 + 4 + 20 + 36 + 14 (reserved);
            // foreach = fileID, userID, productID, productVersion, instanceID
            FileStream fileIn = null;
            BinaryReader binReader = null;
            byte[] headerData = null;
            try
            {
                headerData = new byte[Constants.headerTotalLength];
                fileIn = new FileStream(logFile, FileMode.Open, FileAccess.Read);
                binReader = new BinaryReader(fileIn);

                // Reads the fixed 120-byte header. Field offsets are 0 (marker), 10 (user ID), 46
                // (product ID), 50 (version) and 70 (instance ID).
                binReader.Read(headerData, 0, Constants.headerTotalLength);
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                if (binReader != null)
                    binReader.Close();
                if (fileIn != null)
                    fileIn.Close();
            }

            if (headerData != null && headerData.Length == Constants.headerTotalLength)
            {
                try
                {
                    int startPos = 0;
                    // fileID
                    string fileID = Encoding.UTF8.GetString(headerData, startPos, Constants.fileIDLength).TrimEnd('\0');
                    if (fileID != Constants.fileID)
                    {
                        return false;
                    }

                    // userID
                    startPos += Constants.fileIDLength;
                    string userIDStr = Encoding.UTF8.GetString(headerData, startPos, Constants.userIDLength).TrimEnd('\0');
                    if (userIDStr != userID)
                    {
                        return false;
                    }

                    // productID                    
                    startPos += Constants.userIDLength;
                    // The product ID is read in machine byte order, the same order BitConverter
                    // used when writing it.
                    int pID = BitConverter.ToInt32(headerData, startPos); // 4 bytes
                    if (pID != productID)
                    {
                        return false;
                    }

                    // productVersion
                    startPos += Constants.productIDLength;
                    string proVer = Encoding.UTF8.GetString(headerData, startPos, Constants.productVerLength).TrimEnd('\0');
                    if (proVer != productVersion)
                    {
                        return false;
                    }

                    // instanceID
                    startPos += Constants.productVerLength;
                    // There is no trim here. A GUID string always fills all 36 bytes.
                    string insIDStr = Encoding.UTF8.GetString(headerData, startPos, Constants.instanceIDLength);
                    if (insIDStr != instanceID.ToString())
                    {
                        return false;
                    }
                }
                catch (Exception e)
                {
                    return false;
                }
            }

            return true;
        }

        //--------------------------------------- 
        // Private Function -- Create Header 
        //---------------------------------------
        private byte[] CreateHeaderBinaryData()
        {
            byte[] headerData = null;

            try
            {
                UTF8Encoding utf8Coding = new UTF8Encoding();

                // 120 = 10 + 36 + 4 + 20 + 36 + 14 (reserved)
                // foreach = fileID, userID, productID, productVersion, instanceID
                headerData = new byte[Constants.headerTotalLength];

                int subStart = 0;
                // The marker must fit in 10 bytes, and the version in 20 UTF-8 bytes. A longer
                // value makes Array.Copy throw, and the header is returned only partly filled.
                byte[] fileIDBytes = utf8Coding.GetBytes(Constants.fileID);
                Array.Copy(fileIDBytes, 0, headerData, subStart, fileIDBytes.Length);

                // UserID
                subStart += Constants.fileIDLength;
                // Before sign-in there is no user ID yet, and its bytes stay zero.
                byte[] userIDBytes = utf8Coding.GetBytes(userID ?? string.Empty); // 36 bytes
                Array.Copy(userIDBytes, 0, headerData, subStart, userIDBytes.Length);

                // ProductID
                subStart += Constants.userIDLength;
                // A 4-byte int, written in machine byte order.
                byte[] productIDBytes = BitConverter.GetBytes(productID); // 4 bytes
                Array.Copy(productIDBytes, 0, headerData, subStart, productIDBytes.Length);

                // ProductVersion
                subStart += Constants.productIDLength;
                byte[] productVerBytes = utf8Coding.GetBytes(productVersion); // 20 bytes
                Array.Copy(productVerBytes, 0, headerData, subStart, productVerBytes.Length);

                // InstanceID
                subStart += Constants.productVerLength;
                byte[] insIDBytes = utf8Coding.GetBytes(instanceID.ToString()); // 36 bytes
                Array.Copy(insIDBytes, 0, headerData, subStart, insIDBytes.Length);
            }
            catch (Exception eHeader)
            {
            }

            return headerData;
        }

        //--------------------------------------- 
        // Private Function -- Create Block
        //---------------------------------------
        private byte[] CreateBlockBinaryData(DataPackage dataPack)
        {
            byte[] blockData = null;
            try
            {
                UTF8Encoding utf8Coding = new UTF8Encoding();

                // Length::(blockLen - 4) = 14(dateTime) + 2(event Type) + 2(event ID) + substr(eventMessage)
                // So if no event message = 18
                int blockLen = Constants.blockLength + utf8Coding.GetByteCount(dataPack.eventMessage ?? string.Empty);
                blockData = new byte[blockLen];

                int subStart = 0;
                // Calc the length of the block
                byte[] blockLenByte = BitConverter.GetBytes(blockLen); // 4 bytes
                Array.Copy(blockLenByte, 0, blockData, subStart, blockLenByte.Length);

                // EventDateTime
                subStart += Constants.blockSizeLength;
                // MMddyyyyHHmmss is always 14 ASCII digits, which fills its slot exactly.
                byte[] eventDateByte = utf8Coding.GetBytes(dataPack.eventDateTime.ToString("MMddyyyyHHmmss")); // 14 bytes
                Array.Copy(eventDateByte, 0, blockData, subStart, eventDateByte.Length);

                // EventType
                subStart += Constants.dateTimeLength;
                // The value is narrowed to 16 bits. Types or IDs outside the short range wrap
                // around.
                byte[] eventTypeByte = BitConverter.GetBytes((short)(dataPack.eventType)); // 2 bytes
                Array.Copy(eventTypeByte, 0, blockData, subStart, eventTypeByte.Length);

                // EventID
                subStart += Constants.eventTypeLength;
                byte[] eventIDByte = BitConverter.GetBytes((short)(dataPack.eventID)); // 2 bytes
                Array.Copy(eventIDByte, 0, blockData, subStart, eventIDByte.Length);

                // If some data need to be saved, like Key, Machine Info, NETVerion, etc
                if (!string.IsNullOrEmpty(dataPack.eventMessage))
                {
                    // EventMessage                        
                    subStart += Constants.eventIDLength;
                    byte[] eventMsgByte = utf8Coding.GetBytes(dataPack.eventMessage); // ? bytes
                    Array.Copy(eventMsgByte, 0, blockData, subStart, eventMsgByte.Length);
                }
            }
            catch (Exception eBlock)
            {
            }
            // Null is returned only when an exception is thrown before the array is allocated.
            // Otherwise the array may be only partly filled.
            return blockData;
        }

        //------------------------------------------ 
        // Private Function -- Send File To Server
        //-----------------------------------------
        private bool SendLogFile(string logFile)
        {
            byte[] logData = null;
            FileStream fileIn = null;
            BinaryReader binReader = null;

            string fileName = Path.GetFileName(logFile);

            try
            {
                fileIn = new FileStream(logFile, FileMode.Open, FileAccess.Read);
                int logLen = (int)fileIn.Length;
                binReader = new BinaryReader(fileIn);
                byte[] logByteArray = new byte[logLen];

                // Reads the whole file into memory. The cast limits a file to int range, and
                // rollover at 32 KB keeps files far below that.
                binReader.Read(logByteArray, 0, logLen);
                logData = logByteArray;
                UserExperienceService wsService = new UserExperienceService();
                wsService.Url = Settings.Default.UserExperienceRecorder_WebService_UserExperienceService;
                wsService.ReceiveEventDataCompleted += new ReceiveEventDataCompletedEventHandler(WebServiceCallBack);
                // The call is asynchronous. The file is not deleted here, only later, when
                // WebServiceCallBack gets the server's list of saved names.
                wsService.ReceiveEventDataAsync(logData, logLen, fileName, Constants.logFileFormat, false);

                // When we call WebService, we need to add the file name
                // into the ToBeDelete fileName list
                if (!wsCallFileList.Contains(fileName))
                {
                    wsCallFileList.Add(fileName);
                }
            }
            catch (Exception ex)
            {
                // If exception is thrown, the file will not be deleted so
                // that we can try it again when we call this function again
                if (wsCallFileList.Contains(fileName))
                {
                    wsCallFileList.Remove(fileName);
                }
            }
            finally
            {
                if (binReader != null)
                    binReader.Close();
                if (fileIn != null)
                    fileIn.Close();
            }

            return true;
        }

        //------------------------------------------ 
        // Private Function -- Send Files To Server
        //-----------------------------------------
        private bool SendZippedLogFile(List<string> logFiles)
        {
            int fileLength = 0;
            string sFiles = string.Empty;
            MemoryStream ms = null;
            ZipOutputStream os = null;
            FileStream fileIn = null;
            byte[] zippedLogData = null;
            try
            {
                ms = new MemoryStream();
                os = new ZipOutputStream(ms);

                // Level 9 is the highest SharpZipLib compression level.
                os.SetLevel(9);
                foreach (string logFile in logFiles)
                {
                    // Names are joined with ';' in the same form the server returns in e.Result.
                    // The result keeps a trailing separator, so Split gives a final empty entry.
                    sFiles = sFiles + Path.GetFileName(logFile) + ";";
                    fileIn = File.OpenRead(logFile);
                    byte[] logData = new byte[fileIn.Length];
                    fileIn.Read(logData, 0, logData.Length);

                    // Fill temp file with zip.

                    ZipEntry entry = new ZipEntry(logFile);
                    entry.DateTime = DateTime.Now;
                    entry.Size = fileIn.Length;
                    os.PutNextEntry(entry);
                    os.Write(logData, 0, logData.Length);
                    fileIn.Close();
                    fileIn = null;
                }
                os.Finish();

                zippedLogData = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                // The zipped bytes are copied out before the finally closes the streams.
                ms.Read(zippedLogData, 0, (int)ms.Length);
                fileLength = (int)ms.Length;
            }
            catch (Exception e)
            {
            }
            finally
            {
                if (fileIn != null)
                    fileIn.Close();
                if (os != null)
                    os.Close();
                if (ms != null)
                    ms.Close();
            }

            if (zippedLogData != null)
            {
                UserExperienceService wsService = new UserExperienceService();
                wsService.Url = Settings.Default.UserExperienceRecorder_WebService_UserExperienceService;
                // This call is synchronous. Unlike SendLogFile, the last argument is true for the
                // zipped upload.
                wsService.ReceiveEventData(zippedLogData, fileLength, sFiles, Constants.logFileFormat, true);

                string[] fileNames = sFiles.Split(';');
                foreach (string fileName in fileNames)
                {
                    // When we call WebService, we need to add the file name
                    // into the ToBeDelete fileName list
                    if (!wsCallFileList.Contains(fileName))
                    {
                        wsCallFileList.Add(fileName);
                    }
                }
            }

            return true;
        }

        // Asynchronous methods
        // The WebService call back
        public void WebServiceCallBack(object source, ReceiveEventDataCompletedEventArgs e)
        {
            if (e.Error == null && e.Cancelled == false)
            {
                // The result returned from web service is the name of
                // the files have beed successfully saved in the server database
                string[] fileNames = e.Result.Split(';');
                foreach (string fileName in fileNames)
                {
                    // When we call WebService, we need to add the file name
                    // into the ToBeDelete fileName list
                    // now we can delete it locally
                    WebServiceDeleteFile(fileName);
                }
            }
            else
            {
                // because the callback function and the log event function
                // are in the same thread, so if there is an exception when we
                // are sending the uploading the log files to the server, we
                // don't want to delete the log file locally
                // so that we can have chances to re-send those log files
                //
                // this means we don't need do anything here
            }
        }

        // Remove sucessfully-sent log file from Queue and Disks
        private void WebServiceDeleteFile(string fileName)
        {
            try
            {
                // Only names handed to the service in this session can be deleted, so a reply
                // cannot remove files that were never sent.
                if (wsCallFileList.Contains(fileName))
                {
                    wsCallFileList.Remove(fileName);
                    // If file still exists Delete it, else do nothing
                    if (File.Exists(localUserPath + "\\" + fileName))
                    {
                        // The path is rebuilt from localUserPath, because the list and the server
                        // reply hold bare file names only.
                        File.Delete(localUserPath + "\\" + fileName);
                    }
                }
                else
                {
                    // Exception is thrown, we need to do nothing
                    // so that we can still have chance for re-send those file
                }
            }
            catch (Exception ed)
            {
            }
        }
    }
}
