/*
 * Provides a process-wide file logger driven by public static settings. The Journal, Error and
 * Debug entry points look up the calling method from the stack. Each compares its level with its
 * own threshold field and only then calls Add. Add builds the file path from GetLogPath and
 * GetLogFn, moves the file aside once it reaches 10 MB, and appends one formatted line. Add is
 * synchronized on the type, so concurrent entries are written one at a time. The DeleteLog
 * overloads remove old files by last-write age and report through the same Debug and Error calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace lanviRio
{
    /// <summary>
    /// LOG類別
    /// </summary>
    public static class msLog
    {
        /// <summary>
        /// LOG名稱
        /// </summary>
        public static string LogFName = ""; //LOG名稱
        /// <summary>
        /// LOG路徑
        /// </summary>
        public static string LogPath = ""; //LOG路徑
        /// <summary>
        /// Debug等級
        /// </summary>
        public static int DebugLevel = 1000;
        /// <summary>
        /// Error等級
        /// </summary>
        public static int ErrorLevel = 1000; 
        /// <summary>
        /// Journal等級
        /// </summary>
        public static int JournalLevel = 1000; 
        /// <summary>
        /// 增加一記錄
        /// </summary>
        /// <param name="methodBase"></param>
        /// <param name="errlvl"></param>
        /// <param name="kind"></param>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void Add(MethodBase methodBase, int errlvl, string kind, params string[] msg)
        {
            // Every exception is swallowed so logging never throws into the caller; a failed write
            // loses that entry without notice.
            try
            {
                // 10 × 1024 × 1024 = 10,485,760 bytes is the size at which the current file is
                // moved aside.
                int fileSize = (1024 * 1024 * 10); // LOG檔案大小10M
                string strMsg = "";
                // 增加參數之間的間隔1個空白
                foreach (string m in msg)
                {
                    // Each piece is followed by one space, so ("a","b") gives "a b " with a
                    // trailing space.
                    strMsg = strMsg + m + " ";
                }
                //檢查檔案是否存在，不存在不處理
                string LogFile = GetLogPath() + GetLogFn(methodBase.DeclaringType.Namespace);

                // Size is checked only for an existing file; a missing one is created by
                // AppendText below.
                if (File.Exists(LogFile))
                {
                    FileInfo fileInfo = new FileInfo(LogFile);
                    if (fileSize > 0)
                    {
                        if (fileInfo.Length >= fileSize)
                        {
                            // fn is the base name without extension, such as name_yyyyMMdd, so
                            // numbered files are per day.
                            string fn = Path.GetFileNameWithoutExtension(GetLogFn(methodBase.DeclaringType.Namespace));
                            //超過指定檔理的日誌檔，log.log轉移到log_0001.log
                            string[] list = Directory.GetFiles(GetLogPath(), fn + "_????.log");
                            // The numbers are zero-padded to four digits, so text order matches
                            // number order and the last entry is the highest.
                            Array.Sort(list);
                            int movecnt = 1;
                            if (list.Length > 0)
                            {
                                string filen = Path.GetFileNameWithoutExtension(list[list.Length - 1]);
                                // The next number comes from the last three characters of the
                                // newest name plus one: "name_0007" gives 7+1=8, and "name_0012"
                                // gives 13.
                                movecnt = Convert.ToInt32(filen.Substring(filen.Length-3)) + 1;
                            }
                            // D4 zero-pads, so 8 becomes "name_yyyyMMdd_0008.log" in the log
                            // directory.
                            fn = string.Format(@"{0}{1}_{2:D4}.log", GetLogPath(), fn, movecnt);
                            try
                            {
                                // A failed move is ignored and the entry is still appended to the
                                // oversized file. After a successful move, LogFile no longer
                                // exists and the next line starts a new one.
                                fileInfo.MoveTo(fn);
                            }
                            catch 
                            {
                            }
                       }
                    }
                }
                // The writer is disposed after each entry, which flushes and releases the file so
                // other processes can read it between writes.
                using (StreamWriter stream = new FileInfo(LogFile).AppendText())
                {
                    // An example line layout is "time.ms [Kind level [Namespace] Type Method
                    // threadId]---message".
                    stream.WriteLine("{0:yyyy/MM/dd HH:mm:ss.fff} [{1} {2} [{3}] {4} {5} {6}]---{7}",
                        DateTime.Now, kind, errlvl, methodBase.DeclaringType.Namespace, methodBase.DeclaringType.Name, methodBase.Name, Thread.CurrentThread.ManagedThreadId.ToString(), strMsg);
                }
            }
            catch { }
        }
        /// <summary>
        /// 執行過程記錄
        /// </summary>
        /// <param name="msg"></param>
        public static void Journal(params string[] msg)
        {
            // Frame 0 is this method itself, so frame 1 is the method that called Journal, and its
            // type and namespace go into the line and the file name.
            StackTrace callStack = new StackTrace(true);
            // get call stack
            MethodBase  method = callStack.GetFrame(1).GetMethod();
            // Overloads without a level use 999, so they are written whenever the threshold is at
            // least 999. The default 1000 writes them, and 998 suppresses them.
            if (999 <= JournalLevel)
                Add(method, 999, "Journal", msg);
        }
        /// <summary>
        /// 執行過程記錄
        /// </summary>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public static void Journal(int level, params string[] msg)
        {
            StackTrace callStack = new StackTrace(true);
            // get call stack
            MethodBase method = callStack.GetFrame(1).GetMethod();
            // A level at or below the threshold is written: with JournalLevel 500, level 300 is
            // logged and 700 is dropped.
            if (level <= JournalLevel)
                Add(method, level, "Journal", msg);
        }
        /// <summary>
        /// 錯誤訊息記錄
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(params string[] msg)
        {
            StackTrace callStack = new StackTrace(true);
            // get call stack
            MethodBase method = callStack.GetFrame(1).GetMethod();
            if (999 <= ErrorLevel)
                Add(method , 999, "Error", msg);
        }
        /// <summary>
        /// 錯誤訊息記錄
        /// </summary>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public static void Error(int level, params string[] msg)
        {
            StackTrace callStack = new StackTrace(true);
            // get call stack
            MethodBase method = callStack.GetFrame(1).GetMethod();

            // Error uses the same rule as Journal, but against ErrorLevel.
            if (level <= ErrorLevel)
                Add(method , level, "Error", msg);
        }
        /// <summary>
        /// 除錯訊息記錄
        /// </summary>
        /// <param name="msg"></param>
        public static void Debug(params string[] msg)
        {
            StackTrace callStack = new StackTrace(true);
            // get call stack
            MethodBase method = callStack.GetFrame(1).GetMethod();
            if (999 <= DebugLevel)
                Add(method, 999, "Debug", msg);
        }
        /// <summary>
        /// 除錯訊息記錄
        /// </summary>
        /// <param name="level"></param>
        /// <param name="msg"></param>
        public static void Debug(int level, params string[] msg)
        {
            StackTrace callStack = new StackTrace(true);
            // get call stack
            MethodBase method = callStack.GetFrame(1).GetMethod();
            // Debug also uses the same rule, against DebugLevel.
            if (level <= DebugLevel)
                Add(method, level, "Debug", msg);
        }
        /// <summary>
        /// 刪除LOG
        /// </summary>
        /// <param name="KeepDays">保存天數</param>
        /// <param name="LogPath">LOG位置</param>
        /// <param name="FilePattern">檔名格式</param>
        public static void DeleteLog(int KeepDays, string LogPath, string FilePattern)
        {
            DateTime lastusetime;
            try
            {

                // The parameter LogPath hides the static field here. A missing directory throws
                // and ends up in the catch.
                FileInfo[] pFiles = new DirectoryInfo(LogPath).GetFiles(FilePattern);
                foreach (FileInfo pFile in pFiles)
                {
                    lastusetime = pFile.LastWriteTime;
                    // Age is measured from the file's last write, not its creation.
                    TimeSpan ltimespan = new TimeSpan(DateTime.Now.Ticks - lastusetime.Ticks);
                    // TimeSpan.Days truncates, so with KeepDays 30 a file 29.9 days old stays.
                    // KeepDays 0 deletes every matching file.
                    if (ltimespan.Days >= KeepDays)
                    {
                        pFile.Delete();
                        // This entry is written through Add into the configured log directory, so
                        // deletions are recorded in the current day's file.
                        Debug("rbLog", "DeleteLog", pFile.FullName);
                    }
                }
            }
            catch (Exception e)
            {
                // The first failing delete exits the loop, so files after it are left until the
                // next call.
                StackTrace callStack = new StackTrace(e, true);
                Error("rbLog", "DeleteLog Exception", callStack.ToString());
            }
        }
        /// <summary>
        /// 刪除LOG
        /// </summary>
        public static void DeleteLog()
        {
            // The default retention is 30 days.
            DeleteLog(30);
        }
        /// <summary>
        /// 刪除LOG
        /// </summary>
        /// <param name="KeepDays"></param>
        public static void DeleteLog(int KeepDays)
        {
            // GetLogPath creates the directory if needed, so this never fails for a missing
            // default folder.
            DeleteFile(KeepDays,GetLogPath());
        }
        /// <summary>
        /// 刪除LOG
        /// </summary>
        /// <param name="KeepDays"></param>
        /// <param name="LogPath"></param>
        public static void DeleteFile(int KeepDays, string LogPath)
        {
            // The "*" pattern matches every file in the folder, not only log files.
            DeleteLog(KeepDays, LogPath, "*");
        }
        /// <summary>
        /// LOG路徑
        /// </summary>
        /// <returns></returns>
        private static String GetLogPath()
        {
            //有指定路徑以指定路徑為曾
            string rst = LogPath;
            //未指定，以程式執行目錄下的Log為準
            if (rst.Equals(""))
                rst = Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Log") + Path.DirectorySeparatorChar;
            // The directory is recreated whenever it is missing, which happens on each Add call
            // that reaches here.
            if (!Directory.Exists(rst))
                Directory.CreateDirectory(rst);
            return rst;
        }
        /// <summary>
        /// 取得LOG檔名
        /// </summary>
        /// <returns></returns>
        private static String GetLogFn(String NameSpace)
        {
            // ApplicationName can be null. A name with no dot falls back to the calling method's
            // namespace, so different namespaces then log to different files.
            string strSubName = System.AppDomain.CurrentDomain.SetupInformation.ApplicationName ?? "";
            if (strSubName.IndexOf('.') < 0)
                strSubName = NameSpace;
            else
                strSubName = strSubName.Replace(".vshost","");
            string strFileName = "";
            // A non-empty LogFName replaces the derived name. Either way the date stamp starts a
            // new file each day.
            if (!LogFName.Equals(""))
                   strFileName = string.Format("{0}_{1:yyyyMMdd}.log", LogFName, DateTime.Now);
            else
                //增加日誌日期戳
                strFileName = string.Format("{0}_{1:yyyyMMdd}.log", Path.GetFileNameWithoutExtension(strSubName), DateTime.Now);
            return strFileName;
        }
    }
}
