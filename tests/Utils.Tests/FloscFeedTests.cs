/*
 * Drives FloscPointAnalyzer with two frames: a two-point frame raises one manipulation and no
 * lift, and then an empty frame lifts both vanished ids.
 */
using System.Collections.Generic;
using System.Windows;
using TELVAREN.EyeRIS.Receiver;
using Xunit;

namespace Utils.Tests
{
    public class FloscFeedTests
    {
        [Fact]
        public void AnalyzerLiftsVanishedPointsAndManipulatesTwoFingers()
        {
            // Down and move scale by the WPF screen size; the lift and the two-finger manipulation do not.
            var analyzer = new FloscPointAnalyzer();
            var lifted = new List<long>();
            int manipulations = 0;
            analyzer.FloscUp += (s, e) => lifted.Add(e.Id);
            // Any manipulation without exactly two points adds 100, so a wrong point count shows
            // up as a large tally.
            analyzer.FloscManipulation += (s, e) => manipulations += e.FPoints.Count == 2 ? 1 : 100;

            analyzer.Anaylze(new List<FloscPoint> { new FloscPoint(new Point(0.25, 0.5), 7, 0), new FloscPoint(new Point(0.75, 0.125), 9, 0) });
            Assert.Equal(1, manipulations);
            Assert.Empty(lifted);

            analyzer.Anaylze(new List<FloscPoint>());
            // Ids 7 and 9 are lifted in the order the first frame listed them.
            Assert.Equal(new long[] { 7, 9 }, lifted);
            Assert.Equal(1, manipulations);
        }
    }
}
