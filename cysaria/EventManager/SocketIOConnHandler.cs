/*
 * Base for Socket.IO connections. Open creates the client with a query and a path, and forwards
 * its connect and disconnect to StartedEvt and StoppedEvt. Connect adds error forwarding to ErrEvt
 * and connects, and Stop disconnects and disposes the client. Derived classes must call Open
 * before Connect, because Connect uses the client that Open creates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Arguments;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Socket.io connection: connect, stop and the connection state as C# events.
    /// </summary>
    public abstract class SocketIOConnHandler
    {
        protected SocketIO Client;

        /// <summary>
        /// None before Open has created a client, then Connected or Closed according to the
        /// client's Connected flag.
        /// </summary>
        public SocketIOState State { get { return Client == null ? SocketIOState.None : Client.Connected ? SocketIOState.Connected : SocketIOState.Closed; } }

        public event System.EventHandler StartedEvt;
        public event Action<ResponseArgs> StoppedEvt;
        public event Action<ResponseArgs> ErrEvt;

        protected void Open(string url, Dictionary<string, string> query, string path = "/socket.io")
        {
            Client = new SocketIO(url, new SocketIOOptions { Query = query, Path = path });
            Client.OnConnected += (s, e) => StartedEvt?.Invoke(this, EventArgs.Empty);
            Client.OnDisconnected += (s, reason) => StoppedEvt?.Invoke(new ResponseArgs { Text = reason });
        }

        // The event's first argument as raw JSON text.
        protected static ResponseArgs Args(SocketIOResponse response)
        {
            // Only argument 0 is read; any further arguments of the event are not passed on.
            return new ResponseArgs { Text = response.GetValue(0).GetRawText() };
        }

        protected async Task Connect(string address)
        {
            Client.OnError += (s, e) => ErrEvt?.Invoke(new ResponseArgs { Text = e });
            Client.OnReconnectError += (s, e) => ErrEvt?.Invoke(new ResponseArgs { Text = "Could not connect to " + address + ": " + e.Message });
            try
            {
                await Client.ConnectAsync();
            }
            catch (Exception ex)
            {
                // A failed connect raises ErrEvt with the exception message instead of propagating
                // to the caller.
                ErrEvt?.Invoke(new ResponseArgs { Text = ex.Message });
            }
        }

        public async void Stop()
        {
            // When Open was never called there is no client, and Stop does nothing.
            if (Client != null)
            {
                await Client.DisconnectAsync();
                Client.Dispose();
            }
        }
    }
}
