/*
 * Tests the conference client against a raw TCP peer on the loopback interface. The test plays the
 * server: it reads the user name the client sends first, answers the handshake with a line
 * starting "1" to accept or "0|reason" to refuse, and then exchanges text lines. The client's
 * Update and Closed callbacks are queued as "U " or "C " strings and read in order with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConferenceClient;
using Xunit;

namespace Libraries.Tests
{
    public class ConferenceClientTests : IDisposable
    {
        /// <summary>
        /// Port 0 makes the OS choose a free port, which Connect reads back from LocalEndpoint.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Events arrive on the client's own thread, so a blocking collection hands them to the
        /// test thread in order.
        /// </summary>
        readonly BlockingCollection<string> events = new BlockingCollection<string>();
        readonly ManualResetEventSlim closed = new ManualResetEventSlim();
        ConClient client;
        TcpClient peer;
        StreamReader fromClient;
        StreamWriter toClient;

        public ConferenceClientTests() { listener.Start(); }

        void Connect(string user)
        {
            client = new ConClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, user);
            client.Update += m => events.Add("U " + m);
            client.Closed += m => { events.Add("C " + m); closed.Set(); };
            // Accepts after the ConClient is built; the listener's backlog holds a connection made
            // before this call.
            peer = listener.AcceptTcpClient();
            fromClient = new StreamReader(peer.GetStream());
            toClient = new StreamWriter(peer.GetStream()) { AutoFlush = true };
        }

        string Next()
        {
            string e;
            Assert.True(events.TryTake(out e, 5000), "no event");
            return e;
        }

        public void Dispose()
        {
            // the reader thread ends on the server's close before the client is disposed
            peer?.Close();
            closed.Wait(5000);
            client?.Dispose();
            listener.Stop();
        }

        [Fact]
        public void Conference_SendsNameThenExchangesLines()
        {
            Connect("teacher");
            // The user name is the first line the client writes.
            Assert.Equal("teacher", fromClient.ReadLine());

            toClient.WriteLine("1");
            // After the "1" acceptance, a further line from the server reaches Update prefixed
            // "D:", while status messages use "M:".
            toClient.WriteLine("0##;##123");
            client.Send("hello board");

            Assert.Equal("U M:Connected Successfully!", Next());
            Assert.Equal("U D:0##;##123", Next());
            Assert.Equal("hello board", fromClient.ReadLine());
        }

        [Fact]
        public void Conference_RefusedHandshakeRaisesClosedWithReason()
        {
            Connect("teacher");
            fromClient.ReadLine();

            // The text after the pipe becomes the reason in the Closed message.
            toClient.WriteLine("0|Session full");

            Assert.Equal("C M:Not Connected: Session full", Next());
        }

        [Fact]
        public void Conference_ServerClosingBeforeTheHandshakeRaisesClosed()
        {
            Connect("teacher");
            fromClient.ReadLine();

            peer.Close();

            // With no handshake answer at all, the reason is empty.
            Assert.Equal("C M:Not Connected: ", Next());
        }

        [Fact]
        public void Conference_ServerDisconnectRaisesClosedOnce()
        {
            Connect("teacher");
            fromClient.ReadLine();
            toClient.WriteLine("1");
            Assert.Equal("U M:Connected Successfully!", Next());

            peer.Close();

            Assert.Equal("C M:Connection closed", Next());
            string extra;
            // Waits half a second to confirm no second Closed event; any extra event text becomes
            // the failure message.
            Assert.False(events.TryTake(out extra, 500), extra);
        }
    }
}
