/*
 * Writes every board page to autosave.enb in the temp document folder every 60 seconds until
 * DeleteAllBackup stops it.
 */
using System;
using System.IO;
using System.Windows.Threading;
using TELVAREN.WPF.Controls.Helpers;
using log4net;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Saves all pages of the board to a backup file at a fixed interval.
    /// </summary>
    public class AutoSave
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AutoSave));
        private const string BackupFileName = "autosave.enb";

        private readonly MainWindow Main;
        private readonly DispatcherTimer Timer;

        public AutoSave(MainWindow main)
        {
            Main = main;
            // DispatcherTimer ticks on the dispatcher of the constructing thread, so SaveAllPages
            // runs on that UI thread; the timer starts in the constructor.
            Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(60) };
            Timer.Tick += Timer_Tick;
            Timer.Start();
        }

        private string BackupPath
        {
            get { return Path.Combine(ResLibHelper.TempDocPath, BackupFileName); }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The folder is recreated before each save, in case it has been removed since the
                // last tick.
                Directory.CreateDirectory(ResLibHelper.TempDocPath);
                Main.BottomMenu.SaveAllPages(BackupPath);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the timer keeps saving on later ticks.
                log.Error(ex.Message);
            }
        }

        public void DeleteAllBackup()
        {
            // The timer is stopped first, so a tick cannot recreate the backup after deletion;
            // nothing here restarts it.
            Timer.Stop();
            try
            {
                if (File.Exists(BackupPath))
                    File.Delete(BackupPath);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }
    }
}
