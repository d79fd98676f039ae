/*
 * One element of the items array in a search reply, pairing the result's id with its descriptive
 * snippet; Search returns these unchanged.
 */
using System.Runtime.Serialization;

namespace YoutubeSearchAPIv3
{
    [DataContract]
    public class YoutubeVideoData
    {
        [DataMember(Name = "kind")]
        public string Kind { get; set; }

        [DataMember(Name = "etag")]
        public string Etag { get; set; }

        [DataMember(Name = "id")]
        public DataId Id { get; set; }

        [DataMember(Name = "snippet")]
        public DataSnippet Snippet { get; set; }
    }
}
