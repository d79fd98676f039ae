/*
 * Connects to a local TCP feed of point frames and turns the points into WPF touch events and
 * manipulation deltas on a window. A reconnect thread keeps the socket open and starts one listen
 * thread per connection. The listen thread reads zero-terminated XML frames, builds FloscPoints
 * and passes them to a FloscPointAnalyzer. The analyzer's down, move, up and manipulation events
 * go to a TouchEventGenerator. Reading pauses while the window is inactive, closing the window
 * disposes the receiver, and Start must be called once to begin.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Windows;
using System.Threading;
using TELVAREN.EyeRIS.Receiver.FloscEvents;
using System.Windows.Input;
using System.Windows.Input.Manipulations;
using System.IO;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using log4net;
using log4net.Config;
using System.Xml.Serialization;

namespace TELVAREN.EyeRIS.Receiver
{   
    public class FloscReceiver:IDisposable
    {
        
        #region(public) event
        /// <summary>
        /// Re-raises manipulation deltas from the generator with the touched UIElement as sender.
        /// </summary>
        public event EventHandler<Manipulation2DDeltaEventArgs> ManipulationDelta;

        
        #endregion

        #region (private) fields

        private TcpClient Receiver;
        private Thread ListenThread;
        private Thread ReconnectThread;
        private FloscPointAnalyzer Analyzer;
        private IPEndPoint IP;
        private Window Root;
        private TouchEventGenerator EventGen;
        /// <summary>
        /// Both thread loops run while IsListening is true, and Dispose clears it. IsActive follows
        /// window activation and starts true.
        /// </summary>
        private bool IsListening = true;
        private bool IsActive = true;

        protected static readonly ILog log = LogManager.GetLogger(typeof(FloscReceiver));

        #endregion

        #region (public) constructor

        public FloscReceiver(Window root)
        {
           
            // Loads log4net settings from the application configuration before anything logs.
            log4net.Config.XmlConfigurator.Configure();           
            Root = root;
            
            Root.Closing += new CancelEventHandler(Root_Closing);
            Root.Activated += new EventHandler(Root_Activated);
            Root.Deactivated += new EventHandler(Root_Deactivated);
            
            // Fixed local endpoint that the reconnect loop connects to.
            IP = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 3000);
           
            Analyzer = new FloscPointAnalyzer();
            Analyzer.FloscDown += new FloscDownEventHandler(Analyzer_FloscDown);
            Analyzer.FloscMove += new FloscMoveEventHandler(Analyzer_FloscMove);
            Analyzer.FloscUp += new FloscUpEventHandler(Analyzer_FloscUp);
            Analyzer.FloscManipulation += new FloscManipulationEventHandler(Analyzer_FloscManipulation);

            // The generator needs the window to hit-test positions and to run work on its
            // dispatcher.
            EventGen = new TouchEventGenerator(Root);

            // Created here, but only started by Start.
            ReconnectThread = new Thread(Reconnect);

            EventGen.ManipulationDelta += new EventHandler<Manipulation2DDeltaEventArgs>(EventGen_ManipulationDelta);
        }

        private void EventGen_ManipulationDelta(object sender, Manipulation2DDeltaEventArgs e)
        {
            if (ManipulationDelta != null)
            {
                ManipulationDelta(sender, e);
            }
        }


         #endregion

        #region methods
        /// <summary>
        /// Starts the reconnect loop, which opens the connection and the listen thread. A second
        /// call throws, since a thread can be started only once.
        /// </summary>
        public void Start()
        {
            ReconnectThread.Start();
        }
        #endregion

        #region (private) event handling

        private void Root_Deactivated(object sender, EventArgs e)
        {

            IsActive = false;
        }

        private void Root_Activated(object sender, EventArgs e)
        {
            IsActive = true;
        }
        #endregion
       
        #region(private) Listen

        /// <summary>
        /// Each pass reads one frame, parses it, hands the points to the analyzer, then sleeps 20
        /// ms. It reads only while the window is active and the client is connected. A read or
        /// parse error is logged and the loop goes on with the next frame.
        /// </summary>
        private void Listen()
        {
            
            while (this.IsListening)
            {
                if (this.IsActive)
                {
                    if (this.Receiver != null && this.Receiver.Connected)
                    {
                        try
                        {
                            bool DataComplete = true;
                            string RawData = "";
                            // Reads one byte at a time up to a zero byte, and the zero byte is
                            // kept at the end of RawData.
                            while (DataComplete) 
                            {
                                int b = this.Receiver.GetStream().ReadByte();
                                if (b == -1)
                                {
                                    //Feed closed: drop the connection, Reconnect opens a new one
                                    this.Receiver.Close();
                                    return;
                                }
                                char chr = (char)b;
                                if (chr == 0)
                                {
                                    //End of Line
                                    DataComplete = false;
                                }
                                RawData += chr;
                               

                            }
                            IList<FloscPoint> Points = new List<FloscPoint>();

                            // As this parser reads a frame, MESSAGE elements hold ARGUMENT
                            // elements with TYPE and VALUE attributes. A string argument with
                            // value set opens a point. Inside it, an integer argument gives the Id
                            // and the first two float arguments give X, then Y. The MESSAGE end
                            // tag closes the point, and parsing stops at the OSCPACKET end tag.
                            using (XmlReader reader = XmlReader.Create(new StringReader(RawData)))
                            {
                                XmlWriterSettings writerSettings = new XmlWriterSettings();
                                writerSettings.Indent = true;

                                // -1 marks X and Y as not yet read, so the first float fills X,
                                // the second fills Y, and further floats are ignored. T stays 0.
                                double X=-1;
                                double Y = -1;
                                long Tid=0;
                                long T = 0;
                            
                                bool InSet = false;
                                
                               

                                
                                while (reader.Read())
                                {
                                    
                                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName == "OSCPACKET"))
                                    {
                                        break;
                                    }

                                    // Example: set, i 5, f 0.25, f 0.75, then a MESSAGE end tag,
                                    // yields point 5 at (0.25, 0.75). The values are then reset
                                    // for the next message.
                                    if (InSet && (reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName == "MESSAGE"))
                                    {

                                        FloscPoint p = new FloscPoint(new Point(X, Y), Tid, T);
                                        Points.Add(p);
                                        InSet = false;

                                        X = -1; Y = -1; Tid = 0; T = 0;
                                    }                                   
                                   
                                    if (reader.LocalName == "ARGUMENT")
                                    {
                                        string value = reader.GetAttribute("VALUE");
                                        string type = reader.GetAttribute("TYPE");
                                        if (type == "s" && value == "set")
                                        {
                                            InSet = true;
                                        }
                                        else if (InSet && type == "i")
                                        {
                                            Tid = long.Parse(value, CultureInfo.InvariantCulture);

                                                
                                        }
                                        else if (InSet && type == "f")
                                        {
                                            if (X == -1)
                                            {
                                                // Invariant culture reads a dot as the decimal mark
                                                // whatever the system locale.
                                                X = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                                            }
                                            else if (Y == -1)
                                            {
                                                Y = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                                            }
                                        }
                                    }
                                   
                                }
                                // Called for every frame, even one with no points, which lifts
                                // every tracked point.
                                Analyzer.Anaylze(Points);
                            }
                        }
                        catch (Exception e)
                        {
                            log.Debug(e.Message);
                            log.Debug(e.StackTrace);
                        }
                    }
                }
                Thread.Sleep(20);
            }
        }


        #endregion
       
        
        #region(private) Reconnect

        /// <summary>
        /// Every 500 ms while IsListening, replaces a missing or disconnected client. The old
        /// listen thread is aborted and joined first so that two never read at once. Then a new
        /// client connects and a fresh listen thread starts. A failed connect aborts any listen
        /// thread, and the loop retries.
        /// </summary>
        private void Reconnect()
        {
            
            while (IsListening)
            {
                try
                {
                    if (this.Receiver == null || !this.Receiver.Connected)
                    {
                        if (ListenThread != null)
                        {
                            ListenThread.Abort();
                            ListenThread.Join();
                        }
                        this.Receiver = new TcpClient();
                        this.Receiver.Connect(IP);
                        ListenThread = new Thread(Listen);

                            
                        ListenThread.Start();
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    if (ListenThread != null)
                    {
                        ListenThread.Abort();
                    }
                }
                Thread.Sleep(500);
            }
        }

        #endregion

        #region (private) event handling FloscPointAnalyzer

        /// <summary>
        /// The analyzer handlers forward to the generator, which raises the events on the window's
        /// dispatcher.
        /// </summary>
        void Analyzer_FloscUp(object sender, FloscEvents.FloscUpEventArgs args)
        {
            EventGen.TriggerUp(args);
        }

        void Analyzer_FloscMove(object sender, FloscEvents.FloscMoveEventArgs args)
        {
            EventGen.TriggerMove(args);
        }

        void Analyzer_FloscDown(object sender, FloscEvents.FloscDownEventArgs args)
        {
            EventGen.TriggerDown(args);
        }

        void Analyzer_FloscManipulation(object sender, FloscEvents.FloscManipulationEventArgs args)
        {
            EventGen.TriggerManipulation(args.FPoints);
        }
        #endregion

        #region (private) event handling RootWindow

        /// <summary>
        /// Closing the window stops both threads and the connection.
        /// </summary>
        void Root_Closing(object sender, CancelEventArgs e)
        {
            Dispose();
        }

        #endregion

        #region IDisposable Members
      
        /// <summary>
        /// Clears IsListening so both loops end, aborts the threads and closes the client. All
        /// steps share one try, so a step that throws is logged and skips the steps after it.
        /// </summary>
        public void Dispose()
        {
            try
            {

               
                this.IsListening = false;
                ListenThread.Abort();
                ReconnectThread.Abort();
                this.Receiver.Close();
            }
            catch (Exception e)
            {
                log.Debug(e.Message);
                log.Debug(e.StackTrace);
            }
        }

        

        #endregion
    }
}
