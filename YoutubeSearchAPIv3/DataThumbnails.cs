/*
 * Groups the three thumbnail sizes of a result, each a DataUrl bound from the default, medium and
 * high keys.
 */
using System.Runtime.Serialization;

namespace YoutubeSearchAPIv3
{
    [DataContract]
    public class DataThumbnails
    {
        [DataMember(Name = "default")]
        public DataUrl Default { get; set; }

        [DataMember(Name = "medium")]
        public DataUrl Medium { get; set; }

        [DataMember(Name = "high")]
        public DataUrl High { get; set; }
    }
}
