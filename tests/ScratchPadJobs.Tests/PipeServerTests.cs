/*
 * Starts the pipe listener once for the test class and feeds it lines over the named pipe, one
 * connection per line. Each number read is raised as the sender of PipeMessageReceived and
 * collected in Received.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using TELVAREN.QUATELOR.ScratchPad.IO;
using Xunit;

namespace ScratchPadJobs.Tests
{
    // The remote control: another program sends one number per connection over the pipe "TELVARENCysaRia".
    public class PipeServerTests
    {
        private static readonly BlockingCollection<object> Received = new BlockingCollection<object>();
        /// <summary>
        /// Declared after Received, so Received already exists when Start subscribes to it.
        /// </summary>
        private static readonly NamedPipeClient Server = Start();

        private static NamedPipeClient Start()
        {
            var server = new NamedPipeClient();
            BlockingCollection<object> received = Received;
            server.PipeMessageReceived += (s, e) => received.Add(s);
            // '0' is sent and awaited for up to 10 seconds, so the tests begin only once the
            // listener answers.
            Send("0"); // wait until the server listens
            received.Take(new CancellationTokenSource(10000).Token);
            return server;
        }

        // the server answers only the exit command (9)
        private static string Send(string line, bool answered = false)
        {
            using (var client = new NamedPipeClientStream(".", "TELVARENCysaRia", PipeDirection.InOut))
            {
                client.Connect(5000);
                var writer = new StreamWriter(client) { AutoFlush = true };
                writer.WriteLine(line);
                string answer = answered ? new StreamReader(client).ReadLine() : null;
                // Without this pause, the next Connect could come before the server has opened the
                // pipe again.
                Thread.Sleep(300); // the server opens the pipe anew for the next command
                return answer;
            }
        }

        [Fact]
        public void Command_IsRaisedAsItsNumber_AndExitIsAnsweredOK()
        {
            Assert.NotNull(Server);
            Send("3");
            Assert.Equal(3, Received.Take(new CancellationTokenSource(5000).Token));

            Assert.Equal("OK", Send("9", true));
            Assert.Equal(9, Received.Take(new CancellationTokenSource(5000).Token));
        }

        [Fact]
        public void NonNumber_RaisesNothing_AndTheServerKeepsListening()
        {
            Assert.NotNull(Server);
            // If 'draw' had raised anything, the next Take would return that item instead of 1.
            Send("draw");
            Send("1");
            Assert.Equal(1, Received.Take(new CancellationTokenSource(5000).Token));
        }
    }
}
