/*
 * Carries an error report for a reader: a message and an optional exception.
 */
using System;

namespace OBMETRO.SmartCard.Communication.API
{
    public class ReportErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The exception is optional and is left null when it is not passed.
        /// </summary>
        public ReportErrorEventArgs(string readerName, string message, Exception ex = null)
        {
            ReaderName = readerName;
            Message = message;
            Exception = ex;
        }

        public string ReaderName { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
    }

    public delegate void ReportErrorEvent(object sender, ReportErrorEventArgs e);
}
