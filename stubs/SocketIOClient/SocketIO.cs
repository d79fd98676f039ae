// Stand-in for SocketIOClient 2.x (socket.io client): does no real work, opens no connection;
// ConnectAsync never connects, so State stays None and no event is ever received.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SocketIOClient.Arguments;

namespace SocketIOClient
{
    public enum SocketIOState { None, Connected, Closed }

    public enum ServerCloseReason { ClosedByClient, ClosedByServer, Aborted }

    public delegate void EventHandler(ResponseArgs args);

    public class SocketIO
    {
        public SocketIO(string uri)
        {
            Parameters = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Parameters { get; set; }
        public SocketIOState State { get; private set; }

        public event Action OnConnected;
        public event Action<ServerCloseReason> OnClosed;

        public Task ConnectAsync()
        {
            return Task.FromResult(0);
        }

        public Task CloseAsync()
        {
            State = SocketIOState.Closed;
            return Task.FromResult(0);
        }

        public void On(string eventName, EventHandler handler)
        {
        }

        public Task EmitAsync(string eventName, object obj)
        {
            return Task.FromResult(0);
        }
    }
}

namespace SocketIOClient.Arguments
{
    public class ResponseArgs
    {
        public string Text { get; set; }
    }
}
