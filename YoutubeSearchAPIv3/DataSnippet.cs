/*
 * Holds the descriptive part of one search result, filled by DataContractJsonSerializer from the
 * JSON keys named in each DataMember; PublishedAt stays the raw string from the reply and
 * Thumbnails nests the per-size image links.
 */
using System.Runtime.Serialization;

namespace YoutubeSearchAPIv3
{
    [DataContract]
    public class DataSnippet
    {
        [DataMember(Name = "publishedAt")]
        public string PublishedAt { get; set; }

        [DataMember(Name = "channelId")]
        public string ChannelId { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "thumbnails")]
        public DataThumbnails Thumbnails { get; set; }

        [DataMember(Name = "channelTitle")]
        public string ChannelTitle { get; set; }

        [DataMember(Name = "liveBroadcastContent")]
        public string LiveBroadcastContent { get; set; }
    }
}
