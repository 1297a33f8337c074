/*
 * Carries a progress message tied to a reader name, together with its delegate type.
 */
using System;

namespace OBMETRO.SmartCard.Communication.API
{
    public class ReportProgressEventArgs : EventArgs
    {
        public ReportProgressEventArgs(string readerName, string message)
        {
            ReaderName = readerName;
            Message = message;
        }

        public string ReaderName { get; private set; }
        public string Message { get; private set; }
    }

    public delegate void ReportProgressEvent(object sender, ReportProgressEventArgs e);
}
