using System;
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

        public SocketIOState State { get { return Client != null ? Client.State : SocketIOState.None; } }

        public event System.EventHandler StartedEvt;
        public event Action<ResponseArgs> StoppedEvt;
        public event Action<ResponseArgs> ErrEvt;

        protected void Open(string url)
        {
            Client = new SocketIO(url);
            Client.OnConnected += () => StartedEvt?.Invoke(this, EventArgs.Empty);
            Client.OnClosed += reason => StoppedEvt?.Invoke(new ResponseArgs { Text = reason.ToString() });
        }

        protected async Task Connect(string address)
        {
            try
            {
                await Client.ConnectAsync();
                if (Client.State != SocketIOState.Connected)
                    ErrEvt?.Invoke(new ResponseArgs { Text = "Could not connect to " + address });
            }
            catch (Exception ex)
            {
                ErrEvt?.Invoke(new ResponseArgs { Text = ex.Message });
            }
        }

        public async void Stop()
        {
            if (Client != null)
                await Client.CloseAsync();
        }
    }
}
