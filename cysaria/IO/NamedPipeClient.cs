/*
 * Listens on a local named pipe in a background loop and turns each incoming number into a
 * PipeMessageReceived event. Each pass creates a pipe server, waits for one client and reads one
 * line. It raises the event when that line parses as an integer, then disposes the pipe before
 * starting over. The loop has no exit.
 */
using System;
using System.IO.Pipes;
using System.Windows;
using System.IO;
using System.ComponentModel;


namespace TELVAREN.QUATELOR.ScratchPad.IO
{
    public class NamedPipeClient
    {
        public event EventHandler PipeMessageReceived;

        public NamedPipeClient()
        {
            BackgroundWorker bgWorker = new BackgroundWorker();

            bgWorker.DoWork += new DoWorkEventHandler((object sender, DoWorkEventArgs e) =>
            {
                while (true)
                {
                    var pipeServer = new NamedPipeServerStream("TELVARENCysaRia", PipeDirection.InOut);
                    pipeServer.WaitForConnection();

                    StreamReader sr = new StreamReader(pipeServer);
                    StreamWriter sw = new StreamWriter(pipeServer);
                    int n = 0;
                    if (Int32.TryParse(sr.ReadLine(), out n))
                    {
                        if (PipeMessageReceived != null) {
                            // The parsed number is passed as the sender and the event args are
                            // null. The event fires on the worker thread, so WPF handlers have to
                            // dispatch to the UI thread.
                            PipeMessageReceived(n, null);
                        }
                    }

                    // Only the value 9 gets an OK reply. An unparsable line leaves n at 0, so it
                    // gets neither an event nor a reply.
                    if (n == 9)
                    {
                        try
                        {
                            sw.WriteLine("OK");
                            sw.Flush();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.StackTrace);
                        }
                    }

                    pipeServer.Dispose();
                }
            });

            bgWorker.RunWorkerAsync(); 
        }
    }
}
