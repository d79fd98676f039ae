/*
 * Records the desktop, and the configured microphone if any, to a video file through
 * FFmpegProcess. The constructor starts recording at once, and the start result arrives later
 * through ProcStarted.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;

namespace TELVAREN.Utils.IO
{
    public class FFmpegRecorder : IScreenRecorder
    {
        // DirectShow microphone name (appSettings key "RecordAudioDevice"); none: video only.
        public static string AudioDevice = ConfigurationManager.AppSettings["RecordAudioDevice"];

        private readonly FFmpegProcess FFmpeg = new FFmpegProcess();

        public string TargetFile { get; set; }

        public event EventHandler<bool> ProcStarted;

        public FFmpegRecorder(string file)
        {
            TargetFile = file;
            Start();
        }

        public void Start()
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(TargetFile));
            if (!Directory.Exists(folder))
                throw new RecordException(ERROR_CODE.OUTPUT_PATH_INVALID, "The folder " + folder + " does not exist.");

            // MPEG-4 video at quality scale 4; uncompressed 16-bit PCM audio is added only when a
            // microphone is configured.
            string args = FFmpegProcess.InputArgs(AudioDevice) + " -c:v mpeg4 -q:v 4";
            if (!string.IsNullOrEmpty(AudioDevice))
                args += " -c:a pcm_s16le";
            FFmpeg.Start(args + " \"" + TargetFile + "\"", started => ProcStarted?.Invoke(this, started));
        }

        public void Stop()
        {
            FFmpeg.Stop();
        }

        public void HandlePauseResume(bool pause)
        {
            FFmpeg.SetPaused(pause);
        }

        public Task IsMicMuted(bool muted)
        {
            // Without a microphone there is no volume filter to address, so an already completed
            // task is returned.
            if (string.IsNullOrEmpty(AudioDevice))
                return Task.FromResult(0);
            // ffmpeg command "volume -1 volume 0": target filter volume, time -1 (apply now),
            // command volume, argument 0 or 1.
            return FFmpeg.SendCommand("volume -1 volume " + (muted ? "0" : "1"));
        }
    }
}
