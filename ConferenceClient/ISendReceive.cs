/*
 * A disposable line channel: Send queues text, and Update and Closed report incoming lines and
 * disconnection.
 */
using System;

namespace ConferenceClient
{
    public interface ISendReceive :IDisposable
    {
        void Send(string msg);
        //event
        event ConClient.UpdateEventHandler Update;
        event ConClient.CloseConnectionEventHandler Closed;
    }
}
