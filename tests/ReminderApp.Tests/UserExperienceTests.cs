/*
 * Tests the user-experience recorder. A session writes a binary log to a product folder under
 * local application data. At startup, earlier .dat logs there are sent to a
 * UserExperienceServiceStub and deleted, or kept when the service does not answer. Helpers reset
 * that folder to one earlier log, run a short session against a chosen service URL and poll until
 * the new log is written, since the tests must wait for both steps. One test calls the private
 * SendZippedLogFile by reflection, and another checks the daily text log FileLogger appends to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Stubs;
using UserExperience;
using UserExperience.Properties;
using Xunit;

namespace ReminderApp.Tests
{
    public class UserExperienceTests
    {
        const int ProductId = 4;
        static readonly string LogFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Vendor", "UElog", "4");
        static readonly byte[] OldLog = Encoding.UTF8.GetBytes("an earlier session's log");

        static string OldLogFile()
        {
            if (Directory.Exists(LogFolder))
                Directory.Delete(LogFolder, true);
            Directory.CreateDirectory(LogFolder);
            // The earlier log gets a fixed name so NewLog can skip it and its copy can be found
            // under the same name among the received files.
            string file = Path.Combine(LogFolder, "20200101000000.dat");
            File.WriteAllBytes(file, OldLog);
            return file;
        }

        static void RunSession(string serviceUrl)
        {
            Settings.Default["UserExperienceRecorder_WebService_UserExperienceService"] = serviceUrl;
            UserExperienceRecorder recorder = new UserExperienceRecorder();
            recorder.Startup(ProductId, "1.0");
            recorder.RecordEvent(Event.TEXT_ADD, "hello");
            recorder.RecordEvent(Event.SHUTDOWN);
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, and returns the condition's final
        /// value so that callers can assert on a timeout.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        static byte[] NewLog()
        {
            string file = null;
            // Waits for a .dat file other than the earlier log whose length has grown past the sum
            // in the condition, then reads it.
            WaitFor(() => (file = Directory.GetFiles(LogFolder, "*.dat").Select(Path.GetFileName)
                                           .FirstOrDefault(f => f != "20200101000000.dat")) != null
                          && File.ReadAllBytes(Path.Combine(LogFolder, file)).Length > 120 + 22 + 5 + 22);
            return File.ReadAllBytes(Path.Combine(LogFolder, file));
        }

        [Fact]
        public void SessionIsLoggedAndEarlierLogIsSentAndRemoved()
        {
            string oldFile = OldLogFile();
            string received = Path.Combine(Path.GetTempPath(), "ue-" + Guid.NewGuid());
            using (UserExperienceServiceStub service = new UserExperienceServiceStub(received))
            {
                RunSession(service.Url);
                // Sending follows startup, so the test waits for the earlier file to disappear
                // before comparing the copy the service received.
                Assert.True(WaitFor(() => !File.Exists(oldFile)));
                Assert.Equal(OldLog, File.ReadAllBytes(Path.Combine(received, "20200101000000.dat")));
            }

            byte[] log = NewLog();
            // The header starts with fixed 8-byte text, holds the product id as a 32-bit integer
            // at offset 46 and holds the version as zero-padded text in the 20 bytes from offset
            // 50.
            Assert.Equal("Telranix", Encoding.UTF8.GetString(log, 0, 8));
            Assert.Equal(ProductId, BitConverter.ToInt32(log, 46));
            Assert.Equal("1.0", Encoding.UTF8.GetString(log, 50, 20).TrimEnd('\0'));
            // the sign-in block comes first: its type is 1
            Assert.Equal(1, BitConverter.ToInt16(log, 120 + 18));
            string text = Encoding.UTF8.GetString(log);
            Assert.Contains("hello", text);
            // The recorded text and the processor count are expected somewhere in the log's bytes.
            Assert.Contains(Environment.ProcessorCount.ToString(), text);
        }

        [Fact]
        public void LogIsKeptWhenServiceDoesNotAnswer()
        {
            string oldFile = OldLogFile();
            // With no service answering, the earlier log must still be there and unchanged a
            // second after the new log is written.
            RunSession("http://localhost:1/UserExperienceService.asmx");
            NewLog();
            Thread.Sleep(1000);
            Assert.Equal(OldLog, File.ReadAllBytes(oldFile));
        }

        [Fact]
        public void ZippedLogFilesAreSentTogether()
        {
            string a = OldLogFile();
            string b = Path.Combine(LogFolder, "20200101000001.dat");
            File.WriteAllText(b, "second");
            string received = Path.Combine(Path.GetTempPath(), "ue-" + Guid.NewGuid());
            using (UserExperienceServiceStub service = new UserExperienceServiceStub(received))
            {
                Settings.Default["UserExperienceRecorder_WebService_UserExperienceService"] = service.Url;
                // SendZippedLogFile is private, so it is called by reflection with both files, and
                // each must arrive under its own name with its own content.
                object processor = new UserExperienceProcessor(ProductId, "1.0", Guid.NewGuid());
                typeof(UserExperienceProcessor).GetMethod("SendZippedLogFile", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(processor, new object[] { new List<string> { a, b } });
            }
            Assert.Equal(OldLog, File.ReadAllBytes(Path.Combine(received, "20200101000000.dat")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(received, "20200101000001.dat")));
        }

        [Fact]
        public void FileLoggerWritesTodaysLog()
        {
            // The log file is named after the day of the week, so an earlier run on the same
            // weekday leaves lines that the logger must append to rather than replace.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UElog",
                                       "TelranixReminderApp_" + DateTime.Today.DayOfWeek + "_Log.txt");
            // a run earlier today left its lines
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "earlier line\r\n");
            FileLogger.WriteLogData("logged line");
            // FileShare.ReadWrite lets the test read the file while the logger may still hold it
            // open.
            using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                Assert.StartsWith("earlier line", text);
                Assert.EndsWith(" - logged line", text.TrimEnd());
            }
        }
    }
}
