using System;
using System.IO;

namespace Common.gamestate
{
    /// <summary>
    /// Appends timestamped lines to gamelog.txt in the working folder. Storage jobs log from
    /// their own threads, so writes are serialised on one lock.
    /// </summary>
    public static class GameLog
    {
        const string LOG_FILE = "gamelog.txt";
        static readonly object logLock = new object();

        /// <summary>
        /// Starts a log entry for a one-off process such as the save migration.
        /// </summary>
        public static void Init(string s)
        {
            WriteLog("== " + s);
        }

        public static void WriteLog(string s)
        {
            lock (logLock)
            {
                try
                {
                    File.AppendAllText(LOG_FILE, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + s + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
