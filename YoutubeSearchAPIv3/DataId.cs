/*
 * Binds a search result's id object: its kind and, for video results, the video id.
 */
using System.Runtime.Serialization;

namespace YoutubeSearchAPIv3
{
    [DataContract]
    public class DataId
    {
        [DataMember(Name = "kind")]
        public string Kind { get; set; }

        [DataMember(Name = "videoId")]
        public string VideoId { get; set; }
    }
}
