using System;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using SocketIOClient.Arguments;

namespace TELVAREN.QUATELOR.ScratchPad.EventManager
{
    /// <summary>
    /// Socket.io connection of a lesson board / notifications: server events become C# events.
    /// </summary>
    public class SocketConnectionHandler
    {
        private SocketIO Client;

        public SocketIOState State { get { return Client != null ? Client.State : SocketIOState.None; } }

        public event System.EventHandler StartedEvt;
        public event Action<ResponseArgs> StoppedEvt;
        public event Action<ResponseArgs> MessageRecvdEvt;
        public event Action<ResponseArgs> AlertRecvdEvt;
        public event Action<ResponseArgs> NotificationRecvdEvt;
        public event Action<ResponseArgs> ErrEvt;

        public async void Start(string url, string token, string userId)
        {
            Client = new SocketIO(url);
            if (!string.IsNullOrEmpty(token))
                Client.Parameters["token"] = token;
            if (!string.IsNullOrEmpty(userId))
                Client.Parameters["userId"] = userId;

            Client.OnConnected += () => StartedEvt?.Invoke(this, EventArgs.Empty);
            Client.OnClosed += reason => StoppedEvt?.Invoke(new ResponseArgs { Text = reason.ToString() });
            Client.On("message", args => MessageRecvdEvt?.Invoke(args));
            Client.On("alert", args => AlertRecvdEvt?.Invoke(args));
            Client.On("notification", args => NotificationRecvdEvt?.Invoke(args));

            try
            {
                await Client.ConnectAsync();
                if (Client.State != SocketIOState.Connected)
                    ErrEvt?.Invoke(new ResponseArgs { Text = "Could not connect to " + url });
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

        public async void LoginToSocket(string classId, string flowId, string clientType, string userId, string name)
        {
            if (State != SocketIOState.Connected)
                return;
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
            if (State != SocketIOState.Connected)
                return;
            await Client.EmitAsync("message", message);
        }
    }
}
