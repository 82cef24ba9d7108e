/*
 * msLog settings are static, so the constructor sends output to a fresh temporary folder with base
 * name "test", and Dispose restores the five saved settings and deletes that folder. Each test
 * then reads today's log file to check which lines were written, their format, behaviour under
 * many threads, the default location, rotation of a full file and age-based deletion.
 */
using System;
using System.IO;
using System.Linq;
using lanviRio;
using Xunit;

namespace lanviRio.Tests
{
    public class msLogTests : IDisposable
    {
        /// <summary>
        /// Ends with a separator because the expected file path is built by plain concatenation.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "msLogTests" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Captured before the constructor changes anything, so Dispose can put them back.
        /// </summary>
        private readonly string logPath = msLog.LogPath, logFName = msLog.LogFName;
        private readonly int journalLevel = msLog.JournalLevel, errorLevel = msLog.ErrorLevel, debugLevel = msLog.DebugLevel;

        public msLogTests()
        {
            msLog.LogPath = dir;
            msLog.LogFName = "test";
        }

        public void Dispose()
        {
            msLog.LogPath = logPath;
            msLog.LogFName = logFName;
            msLog.JournalLevel = journalLevel;
            msLog.ErrorLevel = errorLevel;
            msLog.DebugLevel = debugLevel;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>
        /// Expected path: the folder, "test_", today's date as eight digits, an optional suffix
        /// such as "_0001", then ".log".
        /// </summary>
        private string LogFile(string suffix = "")
        {
            return string.Format("{0}test_{1:yyyyMMdd}{2}.log", dir, DateTime.Now, suffix);
        }

        [Fact]
        public void JournalErrorDebug_WriteOneLineEachUpToTheirLevel()
        {
            // Levels 100 and 500 are at or below the limit and are written, while 501 and 1001 are
            // not. Journal without a level is also skipped, so its default level is above 500.
            // Error without a level logs as 999, which the untouched error limit admits.
            msLog.JournalLevel = 500;
            msLog.DebugLevel = 500;
            msLog.Journal(100, "journal", "msg");
            msLog.Error("error msg");
            msLog.Debug(500, "debug msg");
            msLog.Journal("skipped");
            msLog.Error(1001, "skipped");
            msLog.Debug(501, "skipped");

            string[] lines = File.ReadAllLines(LogFile());
            Assert.Equal(3, lines.Length);
            // Each line holds a timestamp to the millisecond, then the kind, level, bracketed
            // assembly, class, method and a number, then "---" and the message parts, each
            // followed by a space.
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} \[Journal 100 \[lanviRio\.Tests\] msLogTests JournalErrorDebug_WriteOneLineEachUpToTheirLevel \d+\]---journal msg $", lines[0]);
            Assert.Contains("[Error 999 [lanviRio.Tests] msLogTests ", lines[1]);
            Assert.EndsWith("---error msg ", lines[1]);
            Assert.Contains("[Debug 500 [lanviRio.Tests] msLogTests ", lines[2]);
            Assert.EndsWith("---debug msg ", lines[2]);
        }

        [Fact]
        public void Journal_FromManyThreads_KeepsEveryLine()
        {
            System.Threading.Tasks.Parallel.For(0, 400, i => msLog.Journal("thread", i.ToString()));
            // Each of the 400 concurrent calls must leave its own line.
            Assert.Equal(400, File.ReadAllLines(LogFile()).Length);
        }

        [Fact]
        public void Journal_WithoutPathOrName_WritesToLogFolderUnderApplicationBase()
        {
            // Empty path and name fall back to a Log folder under the application base and the
            // base name lanviRio.
            msLog.LogPath = "";
            msLog.LogFName = "";
            string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            string file = Path.Combine(logDir, string.Format("lanviRio_{0:yyyyMMdd}.log", DateTime.Now));
            try
            {
                msLog.Journal("default path");
                Assert.EndsWith("---default path ", File.ReadAllLines(file).Last());
            }
            finally
            {
                if (Directory.Exists(logDir))
                    Directory.Delete(logDir, true);
            }
        }

        [Fact]
        public void Journal_RotatesFullLogToNextNumber()
        {
            msLog.Journal("first");
            for (int i = 1; i <= 3; i++)
            {
                using (FileStream stream = new FileStream(LogFile(), FileMode.Open))
                    stream.SetLength(1024 * 1024 * 10);
                msLog.Journal("rotation", i.ToString());
                Assert.Equal(1024 * 1024 * 10, new FileInfo(LogFile(string.Format("_{0:D4}", i))).Length);
                Assert.True(new FileInfo(LogFile()).Length < 1024);
            }
        }

        [Fact]
        public void DeleteLog_DeletesOnlyFilesOlderThanKeepDays()
        {
            Directory.CreateDirectory(dir);
            string oldFile = dir + "old.log", newFile = dir + "new.log";
            File.WriteAllText(oldFile, "old");
            // Dated three days back, beyond the two-day limit passed below.
            File.SetLastWriteTime(oldFile, DateTime.Now.AddDays(-3));
            File.WriteAllText(newFile, "new");

            msLog.DeleteLog(2, dir, "*.log");

            Assert.False(File.Exists(oldFile));
            Assert.True(File.Exists(newFile));
        }
    }
}
