// Stand-in for ShareX.MediaLib (device listing through ffmpeg): does no real work, starts no process; no devices are found.
using System;
using System.Collections.Generic;

namespace ShareX.MediaLib
{
    public class DirectShowDevices
    {
        public List<string> VideoDevices = new List<string>();
        public List<string> AudioDevices = new List<string>();
    }

    public class FFmpegCLIManager : IDisposable
    {
        public FFmpegCLIManager(string ffmpegPath)
        {
            FFmpegPath = ffmpegPath;
        }

        public string FFmpegPath { get; private set; }

        public DirectShowDevices GetDirectShowDevices()
        {
            return new DirectShowDevices();
        }

        public void Dispose()
        {
        }
    }
}
