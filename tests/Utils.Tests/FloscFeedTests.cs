using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TELVAREN.EyeRIS.Receiver;
using TELVAREN.EyeRIS.Receiver.FloscEvents;
using Xunit;

namespace Utils.Tests
{
    public class FloscFeedTests
    {
        static string Packet(params (int id, string x, string y)[] points)
        {
            var sb = new StringBuilder("<OSCPACKET ADDRESS=\"127.0.0.1\" PORT=\"3333\" TIME=\"0\">");
            foreach (var p in points)
                sb.Append("<MESSAGE NAME=\"/tuio/2Dcur\"><ARGUMENT TYPE=\"s\" VALUE=\"set\"/>")
                  .Append("<ARGUMENT TYPE=\"i\" VALUE=\"" + p.id + "\"/>")
                  .Append("<ARGUMENT TYPE=\"f\" VALUE=\"" + p.x + "\"/><ARGUMENT TYPE=\"f\" VALUE=\"" + p.y + "\"/>")
                  .Append("<ARGUMENT TYPE=\"f\" VALUE=\"0.9\"/></MESSAGE>");
            sb.Append("<MESSAGE NAME=\"/tuio/2Dcur\"><ARGUMENT TYPE=\"s\" VALUE=\"alive\"/></MESSAGE>");
            return sb.Append("</OSCPACKET>").Append('\0').ToString();
        }

        [Fact]
        public void PacketGivesSetPointsAndAnalyzerLiftsVanishedOnes()
        {
            IList<FloscPoint> points = FloscPacket.Parse(Packet((7, "0.25", "0.5"), (9, "0.75", "0.125")));

            Assert.Equal(2, points.Count);
            Assert.Equal(7, points[0].Id);
            Assert.Equal(0.25, points[0].Location.X);
            Assert.Equal(0.5, points[0].Location.Y);
            Assert.Equal(9, points[1].Id);
            Assert.Equal(0.125, points[1].Location.Y);

            // Down and move scale by the WPF screen size; the lift and the two-finger manipulation do not.
            var analyzer = new FloscPointAnalyzer();
            var lifted = new List<long>();
            int manipulations = 0;
            analyzer.FloscUp += (s, e) => lifted.Add(e.Id);
            analyzer.FloscManipulation += (s, e) => manipulations += e.FPoints.Count == 2 ? 1 : 100;

            analyzer.Anaylze(points);
            Assert.Equal(1, manipulations);
            Assert.Empty(lifted);

            analyzer.Anaylze(FloscPacket.Parse(Packet()));
            Assert.Equal(new long[] { 7, 9 }, lifted);
            Assert.Equal(1, manipulations);
        }

        [Fact]
        public async Task ReadStopsWhenTheFeedCloses()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var feed = Task.Run(() =>
                {
                    using (var server = listener.AcceptTcpClient())
                    {
                        byte[] data = Encoding.ASCII.GetBytes(Packet((1, "0.5", "0.5")));
                        server.GetStream().Write(data, 0, data.Length);
                    }
                });

                using (var client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    Stream stream = client.GetStream();
                    var reads = Task.Run(() => new[] { FloscPacket.Read(stream), FloscPacket.Read(stream) });

                    Assert.Same(reads, await Task.WhenAny(reads, Task.Delay(5000)));
                    string[] packets = await reads;
                    Assert.Single(FloscPacket.Parse(packets[0]));
                    Assert.Null(packets[1]);
                }
                await feed;
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
