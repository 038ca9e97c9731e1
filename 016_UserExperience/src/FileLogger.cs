using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Security;

namespace UserExperience {
    internal class FileLogger{
        // PRIVATE MEMBERS
        // logging private Variables
        private static StreamWriter _aWriter = null;
        private static string _logPath = String.Empty;
        /// <summary>
        /// Any starting value works here, because a null writer forces a file to be opened on the
        /// first call anyway.
        /// </summary>
        private static DayOfWeek _curDay = DayOfWeek.Saturday;
        private static Object _lockObj = new Object();

        // Log File storage location stored in the APPDATA Folder. This must be preferred over installed folder or Applications are not guarenteed permission to write in it. 
        // UElog is where we decided to store the UE logfiles from the user Experience.
        private static string errorLogPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\UElog";
        
        //public methods
        public static void WriteLogData(string message){
            try{
                // refresh log file and file handle/entries at each day (or if it doesn't exist)
                if (_aWriter == null || _curDay != DateTime.Now.DayOfWeek){
                    lock (_lockObj){ // allow one write to finish in case of multiple triggers
                        // Re-checked inside the lock so that only one of several waiting threads
                        // reopens the file; the outer check avoids taking the lock on every write.
                        if (_aWriter == null || _curDay != DateTime.Now.DayOfWeek){
                            _logPath = GetLogFileName(Assembly.GetExecutingAssembly().GetName().Name);
                            if (_aWriter != null){
                                // If the open below then fails, this closed writer is kept and
                                // _curDay is not updated, so each later call retries and its line
                                // is dropped.
                                _aWriter.Close(); //Close out prior day's file
                            }

                            if (!Directory.Exists(Path.GetDirectoryName(_logPath))){
                                Directory.CreateDirectory(Path.GetDirectoryName(_logPath));
                            }

                            // A file already written today is appended to, so a restart keeps the
                            // day's lines; an older one is truncated. Because names repeat by
                            // weekday, each file keeps only its most recent day, and at most seven
                            // files exist.
                            FileMode mode = File.Exists(_logPath) && File.GetLastWriteTime(_logPath).Date == DateTime.Today ? FileMode.Append : FileMode.Create;
                            FileStream fileStream = File.Open(_logPath, mode, FileAccess.Write, FileShare.Read);

                            _aWriter = new StreamWriter(fileStream);
                            // Each line reaches the file immediately, so nothing is lost if the
                            // process ends without closing the writer.
                            _aWriter.AutoFlush = true;
                            _curDay = DateTime.Now.DayOfWeek;
                        }
                    }
                }

                lock (_lockObj){ // confirm out output so that text does not intermingle is multi-thread calls, nor meets a day's reopen
                    if (_aWriter != null){
                        _aWriter.WriteLine(DateTime.Now.ToLongTimeString() + " - " + message);
                    }
                }
            }catch (Exception){
                // We do not expect this to ever fail - there is so little risk from them that we can totally ignore it. 
                // Either it's working or we can do anything about it.  Annoying someone with some sort of error pop-up 
                // only tells them that they got a problem - which they already know so no harm done by supressing
            }
        }

        //private methods
        private static string GetLogFileName(string fileName){
            string filePath = String.Empty;
            try{
                // For example, an assembly named UserExperienceRecorder on a Monday gives
                // ...\UElog\UserExperienceRecorder_Monday_Log.txt.
                filePath = errorLogPath + "\\" + fileName + "_" + DateTime.Today.DayOfWeek + "_Log.txt"; // creates a filename with the day included and in the log folder preceded by the application name
            }catch (Exception){
                // We do not expect this to ever fail - there is so little risk from them that we can totally ignore it. 
                // Either it's working or we can do anything about it.  Annoying someone with some sort of error pop-up 
                // only tells them that they got a problem - which they already know so no harm done by supressing
            }
            return filePath;
        }


    }
}
