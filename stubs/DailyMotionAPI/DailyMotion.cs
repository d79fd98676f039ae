// Stand-in for DailyMotionAPI (Dailymotion cloud video search): does no real work, contacts no service; a search finds nothing.
using System.Collections.Generic;

namespace DailyMotionAPI
{
    public static class DailyMotion
    {
        public static List<DailyMotionVideo> Search(string keyword)
        {
            return new List<DailyMotionVideo>();
        }
    }

    public class DailyMotionVideo
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
