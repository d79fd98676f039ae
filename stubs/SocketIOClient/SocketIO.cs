// Stand-in for the two SocketIOClient 2.x types that the SocketIOClient 3.0.6 package lacks: the connection state
// and the event arguments. Built as SocketIOClient.Legacy.dll so that it does not clash with the package's SocketIOClient.dll.
namespace SocketIOClient
{
    public enum SocketIOState { None, Connected, Closed }
}

namespace SocketIOClient.Arguments
{
    public class ResponseArgs
    {
        public string Text { get; set; }
    }
}
