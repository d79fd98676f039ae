using System;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.Arguments;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Socket.io connection of a lesson board / notifications: server events become C# events.
    /// </summary>
    public class SocketConnectionHandler : SocketIOConnHandler
    {
        public event Action<ResponseArgs> MessageRecvdEvt;
        public event Action<ResponseArgs> AlertRecvdEvt;
        public event Action<ResponseArgs> NotificationRecvdEvt;

        public async void Start(string url, string token, string userId)
        {
            Open(url);
            if (!string.IsNullOrEmpty(token))
                Client.Parameters["token"] = token;
            if (!string.IsNullOrEmpty(userId))
                Client.Parameters["userId"] = userId;

            Client.On("message", args => MessageRecvdEvt?.Invoke(args));
            Client.On("alert", args => AlertRecvdEvt?.Invoke(args));
            Client.On("notification", args => NotificationRecvdEvt?.Invoke(args));

            await Connect(url);
        }

        public async void LoginToSocket(string classId, string flowId, string clientType, string userId, string name)
        {
            JObject login = new JObject
            {
                ["classId"] = classId,
                ["flowId"] = flowId,
                ["clientType"] = clientType,
                ["userId"] = userId,
                ["name"] = name
            };
            await Client.EmitAsync("joinBoard", login);
        }

        public async void LogoutFromSocket(string classId, string flowId)
        {
            if (State != SocketIOState.Connected)
                return;
            JObject logout = new JObject
            {
                ["classId"] = classId,
                ["flowId"] = flowId
            };
            await Client.EmitAsync("leaveBoard", logout);
        }

        public async void Send(JObject message)
        {
            await Client.EmitAsync("message", message);
        }
    }
}
