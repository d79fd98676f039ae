using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Starts the updater beside the program; it looks for an update and shows itself only when one exists.
    /// </summary>
    public class UpdaterDlUtil
    {
        private const string UpdaterFileName = "Updater.exe";

        public event EventHandler<bool> ProcStarted;

        /// <summary>
        /// Throws FileNotFoundException before anything starts if Updater.exe is missing from the
        /// application folder.
        /// </summary>
        public UpdaterDlUtil()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdaterFileName);
            if (!File.Exists(path))
                throw new FileNotFoundException("Updater not found", path);

            Process proc = new Process();
            proc.StartInfo = new ProcessStartInfo(path)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            // The dispatcher is captured here because Exited fires on a pool thread. Posting back
            // lets handlers run on the thread that created this object.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            proc.EnableRaisingEvents = true;
            proc.Exited += (s, e) => dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => ProcStarted?.Invoke(this, false)));
            proc.Start();
            // reported once the caller has subscribed
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => ProcStarted?.Invoke(this, true)));
        }
    }
}
