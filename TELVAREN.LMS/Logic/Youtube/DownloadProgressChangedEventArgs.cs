/*
 * Event data carrying download progress as a whole percent, which stays 0 while the total size is
 * unknown.
 */
using System;

namespace TELVAREN.LMS.Logic.Youtube
{
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs args);

    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public int Percent { get; private set; }

        public DownloadProgressChangedEventArgs(int percent)
        {
            Percent = percent;
        }
    }
}
