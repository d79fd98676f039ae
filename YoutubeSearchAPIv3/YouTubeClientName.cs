/*
 * Gives typed names for the client identifiers sent to the key service; Youtube puts a name into
 * the query string by string concatenation, which calls ToString and so sends Value. Each static
 * property builds a new instance on every read and there is no Equals override, so two reads of
 * the same name are not equal as references.
 */
using Newtonsoft.Json;

namespace YoutubeSearchAPIv3
{
    public class YouTubeClientName
    {
        private YouTubeClientName(string value) { Value = value; }
        public string Value { get; private set; }

        public static YouTubeClientName BC_Win_Prod { get { return new YouTubeClientName("BC-Win-Prod"); } }
        public static YouTubeClientName BC_Win_Prod_EVLAVIK { get { return new YouTubeClientName("BC-Win-Prod-EVLAVIK"); } }
        public static YouTubeClientName IS_Win_Prod { get { return new YouTubeClientName("IS-Win-Prod"); } }
        public static YouTubeClientName IS_Win_Prod_MITAVAN { get { return new YouTubeClientName("IS-Win-Prod-MITAVAN"); } }
        public static YouTubeClientName IS_Win_Prod_ZALBETIX { get { return new YouTubeClientName("IS-Win-Prod-ZALBETIX"); } }
        public static YouTubeClientName KN_Win_Prod_Teach { get { return new YouTubeClientName("KN-Win-Prod-Teach"); } }
        public static YouTubeClientName KN_Win_Prod_Tutor { get { return new YouTubeClientName("KN-Win-Prod-Tutor"); } }

        public override string ToString()
        {
            return Value;
        }
    }
}
