// Stand-in for ShareX.MediaLib (device listing through ffmpeg): does no real work, starts no process; no devices are found.
using System;

namespace ShareX.MediaLib
{
    public class FFmpegCLIManager : IDisposable
    {
        public FFmpegCLIManager(string ffmpegPath)
        {
        }

        public object GetDirectShowDevices()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
