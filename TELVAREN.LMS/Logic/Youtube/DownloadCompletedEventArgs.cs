/*
 * Event data for the end of a download: IsCancelled marks a cancel, Error holds a failure, and
 * neither being set means success.
 */
using System;

namespace TELVAREN.LMS.Logic.Youtube
{
    public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs args);

    public class DownloadCompletedEventArgs : EventArgs
    {
        public bool IsCancelled { get; private set; }
        public Exception Error { get; private set; }

        public DownloadCompletedEventArgs(bool isCancelled, Exception error)
        {
            IsCancelled = isCancelled;
            Error = error;
        }
    }
}
