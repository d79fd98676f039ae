using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;

namespace TELVAREN.EyeRIS.Receiver
{
    /// <summary>
    /// One packet of the Flosc feed: NUL-terminated OSC-XML holding TUIO "set" messages.
    /// </summary>
    public static class FloscPacket
    {
        /// <summary>
        /// Reads up to and including the terminating NUL; null when the feed has closed.
        /// </summary>
        public static string Read(Stream stream)
        {
            bool DataComplete = true;
            string RawData = "";
            while (DataComplete) 
            {
                int b = stream.ReadByte();
                if (b == -1)
                {
                    return null;
                }
                char chr = (char)b;
                if (chr == 0)
                {
                    //End of Line
                    DataComplete = false;
                }
                RawData += chr;
            }
            return RawData;
        }

        /// <summary>
        /// The points of the packet's "set" messages (id, normalized x and y).
        /// </summary>
        public static IList<FloscPoint> Parse(string RawData)
        {
            IList<FloscPoint> Points = new List<FloscPoint>();

            using (XmlReader reader = XmlReader.Create(new StringReader(RawData)))
            {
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
                                X = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            }
                            else if (Y == -1)
                            {
                                Y = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                            }
                        }
                    }
                   
                }
            }
            return Points;
        }
    }
}
