/*
 * Deserializes an image item from board JSON and renders it as an NRectImage. RenderContent picks
 * the image source and sizes the element to the item bounds converted from device to display
 * pixels. It then places the element with the stored angle and scale, and records page, base angle
 * and base scale on it. Any exception is logged, and whatever element was built so far, possibly
 * null, is returned.
 */
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELVAREN.WPF.Controls.JSONParser
{
    public class SimpleImage: ContentBase, IRenderContent
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(SimpleImage));
       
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
        [JsonProperty("s3MetaData", NullValueHandling = NullValueHandling.Ignore)]
        public MetaDataInfo MetaData { get; set; }

        public FrameworkElement RenderContent()
        {
            Images.NRectImage img = null;

            try
            {
                if(String.IsNullOrEmpty(url))
                {
                    // An item without url falls back to an application pack URI for the loading
                    // image resource.
                    url = new Uri("pack://application:,,," + IntelliSpace.Res.ResHelper.GetImagePath("loadingdummy.png")).ToString();
                }

                // A non-empty S3Url takes precedence; url is used only when S3Url is null or
                // empty.
                img = new NRectImage(!String.IsNullOrEmpty(S3Url) ? S3Url : url, -1, null);
                img.Tag = ElementId;

                var converted = DispUtil.DevicePixelsToDisplayPixels(ElementBounds.Width, ElementBounds.Height);                
                img.DesiredWidth = converted.Item1;                                              
                img.DesiredHeight = converted.Item2;        
                img.KeepAspectRatio = false;

                var newPos = DispUtil.DevicePixelsToDisplayPixels(ElementBounds.X, ElementBounds.Y);
                // Position goes through the same device-to-display conversion as the size before
                // Transform applies it together with angle and scale.
                img.Transform(newPos.Item1, newPos.Item2, Convert.ToDouble(ElementAngle), ElementScale.X, ElementScale.Y);
                img.SetPageProperty(PageId);
                img.SetBaseAngle(Convert.ToDouble(ElementAngle));
                img.SetBaseScaleX(Convert.ToDouble(ElementScale.X));
                img.SetBaseScaleY(Convert.ToDouble(ElementScale.Y));                
            }
            catch (Exception ex)
            {
                log.Debug("SimpleImage::RenderContent:Error occured while processing image");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            return img;
        }

    }
}
