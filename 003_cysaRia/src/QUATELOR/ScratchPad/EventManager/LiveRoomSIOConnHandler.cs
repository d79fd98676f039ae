using System;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Arguments;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Socket.io connection of a live room: device status, tabs, cursors, users, hands.
    /// </summary>
    public class LiveRoomSIOConnHandler
    {
        private SocketIO Client;
        private string SocketPath;

        public SocketIOState State { get { return Client != null ? Client.State : SocketIOState.None; } }

        public event System.EventHandler StartedEvt;
        public event Action<ResponseArgs> StoppedEvt;
        public event Action<ResponseArgs> ErrEvt;
        public event Action<ResponseArgs> ChannelRecvdEvt;
        public event Action<ResponseArgs> RoomUpdatedEvt;
        public event Action<ResponseArgs> CursorUpdatedEvt;
        public event Action<ResponseArgs> UserLeftEvt;
        public event Action<ResponseArgs> SpeakingStatusUpdatedEvt;
        public event Action<ResponseArgs> JoiningStatusUpdatedEvt;
        public event Action<ResponseArgs> MicConnectedEvt;
        public event Action<ResponseArgs> UserHandRaisedEvt;
        public event Action<ResponseArgs> UserHandUnRaisedEvt;

        public async void Start(string url, string path, string token, string flowId)
        {
            SocketPath = path;
            Client = new SocketIO(url);
            Client.Parameters["token"] = token;
            Client.Parameters["flowId"] = flowId;

            Client.OnConnected += () => StartedEvt?.Invoke(this, EventArgs.Empty);
            Client.OnClosed += reason => StoppedEvt?.Invoke(new ResponseArgs { Text = reason.ToString() });
            Client.On("CHANNEL", args => ChannelRecvdEvt?.Invoke(args));
            Client.On("ROOM_UPDATED", args => RoomUpdatedEvt?.Invoke(args));
            Client.On("UPDATE_CURSOR", args => CursorUpdatedEvt?.Invoke(args));
            Client.On("USER_LEFT", args => UserLeftEvt?.Invoke(args));
            Client.On("SPEAKING_STATUS", args => SpeakingStatusUpdatedEvt?.Invoke(args));
            Client.On("JOINING_STATUS", args => JoiningStatusUpdatedEvt?.Invoke(args));
            Client.On("MIC_CONNECTED", args => MicConnectedEvt?.Invoke(args));
            Client.On("HAND_RAISED", args => UserHandRaisedEvt?.Invoke(args));
            Client.On("HAND_UNRAISED", args => UserHandUnRaisedEvt?.Invoke(args));

            try
            {
                await Client.ConnectAsync();
                if (Client.State != SocketIOState.Connected)
                    ErrEvt?.Invoke(new ResponseArgs { Text = "Could not connect to " + url + SocketPath });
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

        public Task SendLiveDeviceStatus(string evt, string arg)
        {
            return Emit(evt, arg);
        }

        public Task SendCursorUpdate(string evt, string json)
        {
            return Emit(evt, json);
        }

        private Task Emit(string evt, string data)
        {
            if (State != SocketIOState.Connected)
                return Task.FromResult(0);
            return Client.EmitAsync(evt, data);
        }
    }
}
