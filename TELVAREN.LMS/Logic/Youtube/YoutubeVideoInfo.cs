/*
 * One downloadable stream, shown in lists as, e.g., 'mp4 640x360'.
 */
namespace TELVAREN.LMS.Logic.Youtube
{
    public struct Dimension
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// One downloadable stream of a video.
    /// </summary>
    public class YoutubeVideoInfo
    {
        public string Extention { get; set; }
        public Dimension Dimension { get; set; }
        public string DownloadUrl { get; set; }
        public string VideoTitle { get; set; }

        public override string ToString()
        {
            return Extention + " " + Dimension.Width + "x" + Dimension.Height;
        }
    }
}
