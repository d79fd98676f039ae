/*
 * Bundles one search's results by source: three CloudImageInfo lists plus Google image, YouTube,
 * Vimeo, DailyMotion and Wikipedia results. There is no constructor, so every list is null until
 * assigned.
 */
using System.Collections.Generic;
using DailyMotionAPI;
using Google.API.Search;
using TELVAREN.WPF.Controls.SearchLogic;
using VimeoAPI.BusinessObject;
using YoutubeSearchAPIv3;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Results of one search, by source
    /// </summary>
    public class UniSearchHelperObject
    {
        public List<CloudImageInfo> ICloudResult { get; set; }

        public List<CloudImageInfo> IVideoResult { get; set; }

        public List<CloudImageInfo> CloudTextResult { get; set; }

        public IList<IImageResult> GoogleResult { get; set; }

        public List<YoutubeVideoData> YoutubeResult { get; set; }

        public List<VideoExtracted> VimeoResult { get; set; }

        public List<DailyMotionVideo> DailyMotionResult { get; set; }

        public IList<string> WikipediaResult { get; set; }
    }
}
