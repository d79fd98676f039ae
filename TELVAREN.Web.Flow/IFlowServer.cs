/*
 * Contract for a message server: start it, stop it, send strings.
 */
namespace TELVAREN.Web.Flow
{
	public interface IFlowServer
    {
		void Start();
		void Stop();
		void SendMessage(string msg);
	}
}
