/*
 * Runs an action after sleeping on a BackgroundWorker thread. The action is not sent to the UI
 * thread, so UI work inside it must go through a dispatcher.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace TELVAREN.LMS.Helper
{
    public class ActionHelper
    {
        public static void Delay(Action doAfterStop, int milliseconds)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    Thread.Sleep(milliseconds);
                    doAfterStop();
                });
            worker.RunWorkerAsync();
        }
    }
}
