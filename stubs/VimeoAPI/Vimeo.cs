// Stand-in for VimeoAPI (Vimeo cloud video search): does no real work, contacts no service; a search finds nothing.
using System.Collections.Generic;
using VimeoAPI.BusinessObject;

namespace VimeoAPI
{
    public static class Vimeo
    {
        public static List<VideoExtracted> Search(string keyword)
        {
            return new List<VideoExtracted>();
        }
    }
}

namespace VimeoAPI.BusinessObject
{
    public class VideoExtracted
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string ThumbnailUrl { get; set; }
    }
}
