/*
 * Runs the bundled ffmpeg executable with a desktop-capture command line and controls that process
 * for the recorder and the live streamer. The caller builds the full arguments from InputArgs plus
 * its own encoder and output options. Start launches ffmpeg on a worker, and later calls act on
 * the Proc it stored: SetPaused, SendCommand and Stop do nothing until that process exists and
 * while it has exited.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;

namespace TELVAREN.Utils.IO
{
    /// <summary>
    /// Thrown for recording setup failures; Message holds the error code's name and Description the
    /// readable text.
    /// </summary>
    public class RecordException : Exception
    {
        public string Description { get; private set; }

        public RecordException(ERROR_CODE code, string description) : base(code.ToString())
        {
            Description = description;
        }
    }

    // ffmpeg.exe (ffmpeg_x64.exe on 64-bit Windows) beside the program, driven through its stdin.
    internal class FFmpegProcess
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(FFmpegProcess));

        [DllImport("ntdll.dll")]
        static extern int NtSuspendProcess(IntPtr processHandle);

        [DllImport("ntdll.dll")]
        static extern int NtResumeProcess(IntPtr processHandle);

        private Process Proc;
        private bool IsPaused;

        internal static string ExecPath
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    Environment.Is64BitOperatingSystem ? "ffmpeg_x64.exe" : "ffmpeg.exe");
            }
        }

        // Capture input: the desktop, and the microphone when one is named.
        internal static string InputArgs(string audioDevice)
        {
            // -y lets ffmpeg overwrite an existing output file instead of asking on stdin; gdigrab
            // captures the whole desktop at 15 frames per second.
            string args = "-y -f gdigrab -framerate 15 -i desktop";
            if (!string.IsNullOrEmpty(audioDevice))
                args += " -f dshow -i audio=\"" + audioDevice + "\" -af volume=1";
            return args;
        }

        // Starts on a worker; the result is reported on the caller's context, after it has subscribed.
        internal void Start(string arguments, Action<bool> started)
        {
            var scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Default;
            Task.Run(() => Launch(arguments)).ContinueWith(t => started(t.Result), scheduler);
        }

        private bool Launch(string arguments)
        {
            string exe = ExecPath;
            if (!File.Exists(exe))
            {
                log.Debug("ffmpeg not found: " + exe);
                return false;
            }
            try
            {
                Proc = Process.Start(new ProcessStartInfo(exe, arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    CreateNoWindow = true
                });
                // Success means ffmpeg is still running after one second; a process that exits at
                // once, for example on a bad option or device name, yields false.
                return !Proc.WaitForExit(1000);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                return false;
            }
        }

        internal void SetPaused(bool pause)
        {
            // The IsPaused check keeps suspends and resumes paired, because each extra suspend of
            // a process would need its own resume.
            if (Proc == null || Proc.HasExited || pause == IsPaused)
                return;
            if (pause)
                NtSuspendProcess(Proc.Handle);
            else
                NtResumeProcess(Proc.Handle);
            IsPaused = pause;
        }

        // Interactive filter command ("c"): target time command argument.
        internal async Task SendCommand(string command)
        {
            if (Proc == null || Proc.HasExited)
                return;
            await Proc.StandardInput.WriteAsync("c" + command + "\n");
            await Proc.StandardInput.FlushAsync();
        }

        internal void Stop()
        {
            if (Proc == null || Proc.HasExited)
                return;
            // A suspended process cannot read stdin, so it is resumed before the quit key is
            // written.
            SetPaused(false);
            // "q" is ffmpeg's interactive quit key, which lets it finish the output file; if it
            // has not exited within five seconds it is killed.
            Proc.StandardInput.Write("q");
            Proc.StandardInput.Flush();
            if (!Proc.WaitForExit(5000))
                Proc.Kill();
        }
    }
}
