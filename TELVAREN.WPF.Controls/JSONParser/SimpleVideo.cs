/*
 * Deserializes a video item from board JSON and renders it by ElementType. "youtube" becomes a
 * YoutubeVideo, "video" becomes an HttpsVideo, and any other ElementType gives null. Both are
 * placed at the item position converted from device to display pixels, with the stored angle,
 * scale and page. Errors are logged, and whatever element was built, possibly null, is returned.
 */
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public class SimpleVideo: ContentBase, IRenderContent
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SimpleVideo));
        
        [JsonProperty("thumbnail", NullValueHandling = NullValueHandling.Ignore)]
        public Thumbnail Thumbnail { get; set; }

        [JsonProperty("fileName", NullValueHandling = NullValueHandling.Ignore)]
        public string FileName { get; set; }

        [JsonProperty("s3Url", NullValueHandling = NullValueHandling.Ignore)]
        public string S3Url { get; set; }

        [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
        public string url { get; set; }

        [JsonProperty("fileFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string FileFormat { get; set; }

        [JsonProperty("mimeType", NullValueHandling = NullValueHandling.Ignore)]
        public string MimeType { get; set; }

        [JsonProperty("s3MetaData", NullValueHandling = NullValueHandling.Ignore)]
        public MetaDataInfo MetaData { get; set; }

        public FrameworkElement RenderContent()
        {
            // Computed once before the type split because both branches place the element at the
            // same converted position.
            var newPos = DispUtil.DevicePixelsToDisplayPixels(ElementBounds.X, ElementBounds.Y);
            
            if (ElementType.Equals("youtube")) {
                YoutubeVideo vid = null;
                try
                {
                    // A YouTube element needs a source: S3Url whenever it is not null, even if
                    // empty, otherwise a non-empty url. With neither, vid stays null.
                    if (S3Url != null || !String.IsNullOrEmpty(url))
                    {
                        // Size is fixed at 320 by 240; the item bounds do not set it.
                        vid = new YoutubeVideo((S3Url != null ? S3Url.ToString() : url), 320, 240, null);
                        vid.Tag = ElementId;
                        vid.Transform(newPos.Item1, newPos.Item2, Convert.ToDouble(ElementAngle), ElementScale.X, ElementScale.Y);
                        vid.SetPageProperty(PageId);

                        return vid;
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("SimpleVideo::RenderContent:Error occured while processing youtube video");
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
                return vid;
            }
            else if (ElementType.Equals("video"))
            {
                HttpsVideo video = null;

                try
                {
                    // No source check here: the constructor receives S3Url when it is non-null and
                    // url otherwise, whatever their values.
                    video = new HttpsVideo((S3Url != null ? S3Url.ToString() : url), null);
                    video.Tag = ElementId;

                    video.Transform(newPos.Item1, newPos.Item2, Convert.ToDouble(ElementAngle), ElementScale.X, ElementScale.Y);
                    video.SetPageProperty(PageId);
                    video.SetBaseAngle(Convert.ToDouble(ElementAngle));
                }
                catch (Exception ex)
                {
                    log.Debug("SimpleVideo::RenderContent:Error occured while processing video");
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }

                return video;
            }
            return null;
        }
    }
}
