/*
 * Images keep the url as Path, while online videos keep it as VideoUrl and leave Path unset.
 */
namespace TELVAREN.LMS.Logic
{
    public class LMSFactory : ILMSFactory
    {
        public LMSFile CreateImage(string url, string thumbUrl, string title)
        {
            return new LMSImage() { Path = url, ThumbPath = thumbUrl, Name = title };
        }

        public LMSFile CreateOnlineVideo(string url, string thumbUrl, string title)
        {
            return new LMSOnlineVideo() { VideoUrl = url, ThumbPath = thumbUrl, Name = title };
        }
    }
}
