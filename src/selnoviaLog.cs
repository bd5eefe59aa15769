using System;
using System.IO;

namespace SLC1_N
{
    /// <summary>
    /// The log: Log\yyyy-MM-dd.log beside the program, one line of time, level and text per entry,
    /// shared by all threads.
    /// </summary>
    public class selnoviaLog
    {
        public static readonly selnoviaLog Instance = new selnoviaLog();
        private static readonly object fileLock = new object();

        protected selnoviaLog()
        {
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message, Exception ex)
        {
            Write("ERROR", message + " " + ex);
        }

        public void MESDebug(string message)
        {
            Write("MES", message);
        }

        private void Write(string level, string message)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (fileLock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }

    /// <summary>
    /// Another name for the same log.
    /// </summary>
    public class mxlLog : selnoviaLog
    {
    }
}
