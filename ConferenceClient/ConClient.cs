/*
 * Connects a TCP client to the given address and port, sends the user name as the first line, then
 * starts two background threads. The sender thread polls a locked queue that Send fills and writes
 * one line per pass, and the receiver thread reads the server's lines and raises Update or Closed.
 * Both loops share the Connected flag. Dispose clears that flag and closes the writer, reader and
 * socket, which ends both threads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.IO;
using System.Threading;

namespace ConferenceClient
{
    public class ConClient : ISendReceive
    {
        String UserName = "Unknown";

        StreamWriter swSender;
        StreamReader srReceiver;
        TcpClient tcpServer;

        Thread Receiver, Sender;

        System.Net.IPAddress ipAddr;
        int Port;
        bool Connected;

        Queue<String> Messages = new Queue<String>();
        
        public delegate void CloseConnectionEventHandler(string strReason);
        public event CloseConnectionEventHandler Closed;

        public delegate void UpdateEventHandler(string strMessage);
        public event UpdateEventHandler Update;

        public ConClient(String ip, int port, String username)
        {
            // Parse throws on malformed address text, so no socket is created in that case.
            ipAddr = System.Net.IPAddress.Parse(ip);
            UserName = username;
            Port = port;
            InitializeConnection();
        }

        void InitializeConnection()
        {
            tcpServer = new TcpClient();
            // Connect blocks and throws if the server is unreachable, so the constructor fails
            // before any thread starts.
            tcpServer.Connect(ipAddr, Port);

            // Set before the threads start, because both loops exit as soon as this is false.
            Connected = true;

            swSender = new StreamWriter(tcpServer.GetStream());

            // First message to the server is always the name of the client
            swSender.WriteLine(UserName);
            // The name is flushed first so the server reads it before any queued message.
            swSender.Flush();

            // Start two threads
            // First for receiving messages
            Receiver = new Thread(new ThreadStart(ReceiveMessages));
            Receiver.Start();

            // Second for sending messages to server
            Sender = new Thread(new ThreadStart(SendMessage));
            Sender.Start();
        }

        void SendMessage()
        {
            while (Connected == true)
            {
                string message = null;
                // The lock covers only the dequeue, so Send on other threads isn't held up while a
                // line is written.
                lock (Messages)
                {
                    if (Messages.Count > 0)
                    {
                        message = Messages.Dequeue();
                    }
                }
                if (message != null)
                {
                    swSender.WriteLine(message);
                    swSender.Flush();
                }
                // At most one message goes out per pass, so five queued messages take about half a
                // second to send.
                Thread.Sleep(100); // small delay
            }
        }

        void CloseConnection(String Reason)
        {
            Connected = false;
            swSender.Close();
            srReceiver.Close();
            tcpServer.Close();
        }

        void ReceiveMessages()
        {
            srReceiver = new StreamReader(tcpServer.GetStream());
            string ConResponse = srReceiver.ReadLine();

            // For example, a reply of "1" reports success, while "0:Name taken" closes with "Not
            // Connected: Name taken", because Substring(2) drops the first two characters.
            if (ConResponse != null && ConResponse.Length > 0 && ConResponse[0] == '1')
            {
                Update?.Invoke("M:Connected Successfully!");
            }
            else
            {
                string Reason = "Not Connected: ";
                if (ConResponse != null && ConResponse.Length > 2)
                {
                    Reason += ConResponse.Substring(2, ConResponse.Length - 2);
                }

                Closed?.Invoke("M:" + Reason);
                return;
            }

            while (Connected)
            {
                string line;
                try
                {
                    // ReadLine returns null when the server ends the stream, and the read fails
                    // once Dispose closes it; both cases end the loop and raise Closed.
                    line = srReceiver.ReadLine();
                }
                catch (IOException)
                {
                    line = null;
                }
                catch (ObjectDisposedException)
                {
                    line = null;
                }
                if (line == null)
                {
                    Connected = false;
                    Closed?.Invoke("M:Connection closed");
                    return;
                }
                // "D:" marks server data, and "M:" marks status text for Update handlers.
                Update?.Invoke("D:" + line);
                Thread.Sleep(100);
            }
        }

        public void Send(String msg)
        {
            lock (Messages)
            {
                // Queued messages go out in FIFO order on the sender thread.
                Messages.Enqueue(msg);
            }
        }
        public void Dispose()
        {
            CloseConnection("Closed by user");
        }
    }
}
