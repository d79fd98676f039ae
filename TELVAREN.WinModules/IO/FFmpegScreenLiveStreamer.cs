/*
 * Streams the desktop, plus the microphone configured for FFmpegRecorder, to an RTMP address
 * through FFmpegProcess, starting in the constructor.
 */
using System;

namespace TELVAREN.Utils.IO
{
    public class FFmpegScreenLiveStreamer
    {
        private readonly FFmpegProcess FFmpeg = new FFmpegProcess();

        public event EventHandler<bool> ProcStarted;

        public FFmpegScreenLiveStreamer(string rtmpUrl)
        {
            string args = FFmpegProcess.InputArgs(FFmpegRecorder.AudioDevice)
                + " -c:v libx264 -preset veryfast -tune zerolatency -pix_fmt yuv420p -g 30";
            if (!string.IsNullOrEmpty(FFmpegRecorder.AudioDevice))
                args += " -c:a aac -b:a 128k";
            FFmpeg.Start(args + " -f flv \"" + rtmpUrl + "\"", started => ProcStarted?.Invoke(this, started));
        }

        public void Stop()
        {
            FFmpeg.Stop();
        }
    }
}
