using System;
using System.IO;
using CalleTec.Model;

namespace CalleTec.Services.Utils
{
    /// <summary>
    /// Appends time-stamped lines to a daily file in ConfigSettings.LoggingPath while
    /// ConfigSettings.LoggingEnabled is on; otherwise nothing is written.
    /// </summary>
    public static class Logger
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Writes message, followed by exception's details when one is given.
        /// </summary>
        public static void WriteLog(string message, Exception exception = null)
        {
            try
            {
                if (!ConfigSettings.LoggingEnabled || string.IsNullOrEmpty(ConfigSettings.LoggingPath))
                {
                    return;
                }

                DateTime now = DateTime.Now;
                string line = now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine;
                if (exception != null)
                {
                    line += exception + Environment.NewLine;
                }

                lock (logLock)
                {
                    Directory.CreateDirectory(ConfigSettings.LoggingPath);
                    File.AppendAllText(Path.Combine(ConfigSettings.LoggingPath, "Log_" + now.ToString("yyyyMMdd") + ".txt"), line);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the work being logged.
            }
        }

        public static void LogException(Exception exception)
        {
            WriteLog(exception.Message, exception);
        }
    }
}
