/*
 * Top-level shape of a search reply as read by DataContractJsonSerializer in Youtube.Search, which
 * copies List (bound to the items key) into its own result list. ResultsInfo carries the paging
 * counts from pageInfo, and absent numbers stay zero.
 */
using System.Runtime.Serialization;

namespace YoutubeSearchAPIv3
{
    [DataContract]
    public class Response
    {
        [DataMember(Name = "kind")]
        public string Kind { get; set; }

        [DataMember(Name = "etag")]
        public string Etag { get; set; }

        [DataMember(Name = "nextPageToken")]
        public string NextPageToken { get; set; }

        [DataMember(Name = "pageInfo")]
        public ResultsInfo PageInfo { get; set; }

        [DataMember(Name = "items")]
        public YoutubeVideoData[] List { get; set; }
    }

    [DataContract]
    public class ResultsInfo
    {
        [DataMember(Name = "totalResults")]
        public int TotalResults { get; set; }

        [DataMember(Name = "resultsPerPage")]
        public int ResultsPerPage { get; set; }
    }
}
