/*
 * Lists the muxed streams of a YouTube video through YoutubeExplode, blocking until the metadata
 * and the manifest are fetched.
 */
using System.Collections.Generic;
using System.Linq;
using YoutubeExplode;
using YoutubeExplode.Videos.Streams;

namespace TELVAREN.LMS.Logic.Youtube
{
    public static class YoutubeUrlParser
    {
        /// <summary>
        /// Lists the streams (video with audio) of a YouTube video.
        /// </summary>
        public static IEnumerable<YoutubeVideoInfo> GetYouTubeVideoUrls(string url)
        {
            var client = new YoutubeClient();
            // Two requests are made: the video for its title and the manifest for its streams.
            // Each blocks the calling thread.
            var video = client.Videos.GetAsync(url).AsTask().GetAwaiter().GetResult();
            var manifest = client.Videos.Streams.GetManifestAsync(url).AsTask().GetAwaiter().GetResult();
            // The list is built at once, and every entry shares the video's title.
            return manifest.GetMuxedStreams().Select(s => new YoutubeVideoInfo()
            {
                Extention = s.Container.Name,
                Dimension = new Dimension() { Width = s.VideoResolution.Width, Height = s.VideoResolution.Height },
                DownloadUrl = s.Url,
                VideoTitle = video.Title
            }).ToList();
        }
    }
}
