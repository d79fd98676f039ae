/*
 * Builds library entries from a url, a thumbnail url and a title.
 */
namespace TELVAREN.LMS.Logic
{
    public interface ILMSFactory
    {
        LMSFile CreateImage(string url, string thumbUrl, string title);
        LMSFile CreateOnlineVideo(string url, string thumbUrl, string title);
    }
}
