/*
 * Socket.io connection for a live room. Start opens the connection with the token and flow id,
 * maps each server event name to a C# event that receives the wrapped response and then connects.
 * SendLiveDeviceStatus and SendCursorUpdate send string payloads through Emit, which drops a
 * message while the socket is not connected.
 */
using System;
using System.Collections.Generic;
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

        /// <summary>
        /// async void, so callers cannot await the connection or catch its failures; the events are
        /// the only feedback.
        /// </summary>
        public async void Start(string url, string path, string token, string flowId)
        {
            // The token and flow id travel as query parameters of the connection.
            Open(url, new Dictionary<string, string> { ["token"] = token, ["flowId"] = flowId }, path);

            // Every handler is registered before Connect, so no event arriving right after
            // connection is missed.
            Client.On("CHANNEL", res => ChannelRecvdEvt?.Invoke(Args(res)));
            Client.On("ROOM_UPDATED", res => RoomUpdatedEvt?.Invoke(Args(res)));
            Client.On("UPDATE_CURSOR", res => CursorUpdatedEvt?.Invoke(Args(res)));
            Client.On("USER_LEFT", res => UserLeftEvt?.Invoke(Args(res)));
            Client.On("SPEAKING_STATUS", res => SpeakingStatusUpdatedEvt?.Invoke(Args(res)));
            Client.On("JOINING_STATUS", res => JoiningStatusUpdatedEvt?.Invoke(Args(res)));
            Client.On("MIC_CONNECTED", res => MicConnectedEvt?.Invoke(Args(res)));
            Client.On("HAND_RAISED", res => UserHandRaisedEvt?.Invoke(Args(res)));
            Client.On("HAND_UNRAISED", res => UserHandUnRaisedEvt?.Invoke(Args(res)));

            // Joins the parts with exactly one slash: "host/" and "/live" give "host/live".
            await Connect(url.TrimEnd('/') + "/" + path.TrimStart('/'));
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
            // While not connected, the message is dropped and an already completed task is
            // returned, so callers never wait on a closed socket.
            if (State != SocketIOState.Connected)
                return Task.FromResult(0);
            return Client.EmitAsync(evt, data);
        }
    }
}
