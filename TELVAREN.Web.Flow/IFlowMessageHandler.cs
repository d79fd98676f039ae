/*
 * Contract for pushing string messages out, either singly or as a broadcast.
 */
namespace TELVAREN.Web.Flow
{
    public interface IFlowMessageHandler
    {
		void sendMessage(string msg);
        void sendBroadcast(string msg);
	}
}
