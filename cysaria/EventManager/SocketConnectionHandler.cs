/*
 * Wraps a Socket.IO client for a board session. Start builds the query from the token and user id,
 * then opens the client through the base class. It routes the server's message, alert and
 * notification events to C# events before connecting. LoginToSocket, LogoutFromSocket and Send
 * emit JSON objects, which Json converts to System.Text.Json elements. Start must run first,
 * because the other methods use the Client that Open creates.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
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
            Dictionary<string, string> query = new Dictionary<string, string>();
            // Empty or null values are left out of the query rather than sent as empty parameters.
            if (!string.IsNullOrEmpty(token))
                query["token"] = token;
            if (!string.IsNullOrEmpty(userId))
                query["userId"] = userId;
            Open(url, query);

            // Handlers are attached after Open and before Connect, so they are in place before the
            // connection opens; each passes the event's first argument as raw JSON text.
            Client.On("message", res => MessageRecvdEvt?.Invoke(Args(res)));
            Client.On("alert", res => AlertRecvdEvt?.Invoke(Args(res)));
            Client.On("notification", res => NotificationRecvdEvt?.Invoke(Args(res)));

            // Connect reports failures through ErrEvt rather than throwing, and because Start is
            // async void it returns to its caller before the connection is made.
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
            await Client.EmitAsync("joinBoard", Json(login));
        }

        public async void LogoutFromSocket(string classId, string flowId)
        {
            // The leave message is emitted only while connected; in any other state the call does
            // nothing.
            if (State != SocketIOState.Connected)
                return;
            JObject logout = new JObject
            {
                ["classId"] = classId,
                ["flowId"] = flowId
            };
            await Client.EmitAsync("leaveBoard", Json(logout));
        }

        public async void Send(JObject message)
        {
            await Client.EmitAsync("message", Json(message));
        }

        // The client serializes with System.Text.Json: a JObject goes as its JSON element.
        private static JsonElement Json(JObject obj)
        {
            // The JObject is written to text and parsed again, so the client's System.Text.Json
            // serializer receives a JsonElement with the same content.
            return JsonDocument.Parse(obj.ToString()).RootElement;
        }
    }
}
