using System;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Arguments;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Socket.io connection of a live room: device status, tabs, cursors, users, hands.
    /// </summary>
    public class LiveRoomSIOConnHandler : SocketIOConnHandler
    {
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
            Open(url);
            Client.Parameters["token"] = token;
            Client.Parameters["flowId"] = flowId;

            Client.On("CHANNEL", args => ChannelRecvdEvt?.Invoke(args));
            Client.On("ROOM_UPDATED", args => RoomUpdatedEvt?.Invoke(args));
            Client.On("UPDATE_CURSOR", args => CursorUpdatedEvt?.Invoke(args));
            Client.On("USER_LEFT", args => UserLeftEvt?.Invoke(args));
            Client.On("SPEAKING_STATUS", args => SpeakingStatusUpdatedEvt?.Invoke(args));
            Client.On("JOINING_STATUS", args => JoiningStatusUpdatedEvt?.Invoke(args));
            Client.On("MIC_CONNECTED", args => MicConnectedEvt?.Invoke(args));
            Client.On("HAND_RAISED", args => UserHandRaisedEvt?.Invoke(args));
            Client.On("HAND_UNRAISED", args => UserHandUnRaisedEvt?.Invoke(args));

            await Connect(url + path);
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
