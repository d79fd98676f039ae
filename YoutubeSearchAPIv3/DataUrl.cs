/*
 * Wraps the single url field of one thumbnail size.
 */
using System.Runtime.Serialization;

namespace YoutubeSearchAPIv3
{
    [DataContract]
    public class DataUrl
    {
        [DataMember(Name = "url")]
        public string Url { get; set; }
    }
}
