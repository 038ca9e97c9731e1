/*
 * Collects timestamped messages in one static list and writes them out, sorted by time, as
 * tab-separated lines to a fixed file path. Both methods lock that list, so adds from other
 * threads wait while a dump copies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

namespace BrowserUtil
{
    public class Log
    {
        private class Record
        {            
            public DateTime time;
            public string message;
        }

        private static List<Record> _logs = new List<Record>();

        public static void AddLogRecord(string msg)
        {
            lock (_logs)
            {
                _logs.Add(new Record { time = DateTime.Now, message = msg });
            }
        }

        public static void WriteToFile()
        {
            // The records are sorted into a list under the _logs lock that AddLogRecord uses.
            IEnumerable<Record> sortedRecords;
            lock (_logs)
                sortedRecords = _logs.OrderBy(item => item.time).ToList();
            StringBuilder sb = new StringBuilder();
            foreach (Record record in sortedRecords)
            {
                sb.AppendFormat("{0}\t{1}\r\n", record.time.ToString(), record.message);
            }

            // WriteAllText replaces the whole file on each call, and nothing here clears the list,
            // so every dump holds all records gathered so far.
            File.WriteAllText(@"d:\browselog.txt", sb.ToString());
        }
    }
}
