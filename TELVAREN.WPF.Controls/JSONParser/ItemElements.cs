/*
 * JSON-bound page background payloads, plus two content items that turn their deserialized data
 * into WPF elements. SimpleLine parses a whitespace-separated coordinate string into points,
 * builds a Path from them and colors its stroke. SimpleDocument picks an Office or PDF viewer from
 * the file format and loads the remote file into it. Both map positions from the 1280x720
 * reference space through DispUtil, place the element with TransformHelper, tag it with its
 * element id, and store page and base angle (SimpleLine also base scale) as attached properties.
 * Rendering errors are logged at debug level and not rethrown, so callers may receive null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using TELVAREN.WPF.Controls.Player;
using System.Windows.Controls;
using System.Windows;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Collections;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.IO;
using ZetaLongPaths;
using System.IO;


namespace TELVAREN.WPF.Controls.JSONParser
{
    /// <summary>
    /// Detail block of a page background change: the page it applies to, the background URL and its
    /// metadata.
    /// </summary>
    public class PageBgDetails
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }
        [JsonProperty("pageId")]
        public string PageId { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("metaData")]
        public TELVAREN.Web.Flow.ApiModels.MetaData MetaData { get; set; }
    }

    /// <summary>
    /// Envelope around PageBgDetails; with NullValueHandling.Ignore, a null detail is left out on
    /// serialization rather than written as null.
    /// </summary>
    public class PageBackgroundElements
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("flowId", NullValueHandling = NullValueHandling.Ignore)]
        public string FlowId { get; set; }

        [JsonProperty("classId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClassId { get; set; }

        [JsonProperty("detail", NullValueHandling = NullValueHandling.Ignore)]
        public PageBgDetails BgDetails { get; set; }
    }

    [JsonObject]
    public class SimpleLine : ContentBase, IRenderContent
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SimpleLine));

        [JsonProperty("elementColor", NullValueHandling = NullValueHandling.Ignore)]
        public string ElementColor { get; set; }

        [JsonProperty("elementSize", NullValueHandling = NullValueHandling.Ignore)]
        public double? ElementSize { get; set; }

        [JsonProperty("isShape", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsShape { get; set; }

        /// <summary>
        /// Not nullable, so a missing value deserializes as 0 and the stroke brush ends up fully
        /// transparent.
        /// </summary>
        [JsonProperty("elementOpacity", NullValueHandling = NullValueHandling.Ignore)]
        public double ElementOpacity { get; set; }

        /// <summary>
        /// Space-separated coordinate list x1 y1 x2 y2 and so on; commas inside a number are read
        /// as decimal points.
        /// </summary>
        [JsonProperty("stroke", NullValueHandling = NullValueHandling.Ignore)]
        public string Stroke { get; set; }

        [JsonProperty("fill", NullValueHandling = NullValueHandling.Ignore)]
        public Fill Fill { get; set; }

        /// <summary>
        /// Builds the Path and returns whatever exists when it stops: null if a failure came before
        /// the geometry was built, otherwise a path styled up to the failing step.
        /// </summary>
        public FrameworkElement RenderContent()
        {
            System.Windows.Shapes.Path path = null;

            try
            {
                IList<Point> points = new List<Point>();
                // Split(null) splits on any single whitespace character, so two spaces in a row
                // give an empty entry, which fails to parse and ends rendering through the catch
                // below.
                string[] xyArray = Stroke.Split(null);

                // Steps two values at a time, so with an odd count the last unpaired value is
                // ignored; "100 50 200,5 80 7" yields (100,50) and (200.5,80) and drops 7.
                for (int count = 0; count < xyArray.Length - 1; count += 2)
                {
                    // Each pair is mapped from the 1280x720 reference space to the screen; on a
                    // 1920x1080 primary screen, (100,50) becomes (150,75).
                    var scaledPoint = DispUtil.DevicePixelsToDisplayPixels(Convert.ToDouble(xyArray[count].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(xyArray[count + 1].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
                    points.Add(new Point(scaledPoint.Item1, scaledPoint.Item2));
                }

                // IsShape.Value is read before path is assigned, so a null IsShape throws here and
                // the method returns null.
                path = GeometryHelper.CreatePath(true, GeometryHelper.CreateGeometry(points, IsShape.Value));
                path.Tag = ElementId;
                path.StrokeThickness = Convert.ToDouble(ElementSize);

                // ElementColor is parsed with BrushConverter, and only the resulting color is
                // kept, in a new brush that carries ElementOpacity; an unparsable string throws
                // and is caught below, leaving the path without a stroke.
                BrushConverter bc = new BrushConverter();
                SolidColorBrush bs = (SolidColorBrush)(bc.ConvertFromString(ElementColor) as Brush);

                SolidColorBrush sbsb = new SolidColorBrush()
                {
                    Opacity = ElementOpacity,
                    Color = bs.Color
                };
                path.Stroke = sbsb;
                // BitmapCache renders the path to a cached bitmap, so transforms applied later
                // reuse it instead of re-rasterizing the geometry.
                path.CacheMode = new BitmapCache();

                // The position uses the same 1280x720 mapping as the points and is applied
                // together with rotation and scale.
                var scaledPosition = DispUtil.DevicePixelsToDisplayPixels(this.ElementBounds.X, this.ElementBounds.Y);
                TransformHelper.Transform(path, scaledPosition.Item1, scaledPosition.Item2, Convert.ToDouble(ElementAngle), this.ElementScale.X, this.ElementScale.Y);
                // Stores the page id and the unscaled base angle and scale factors on the element
                // as attached properties.
                UIElementProperties.SetPageProperty(path, PageId);
                UIElementProperties.SetBaseAngle(path, Convert.ToDouble(ElementAngle));
                UIElementProperties.SetBaseScaleX(path, Convert.ToDouble(ElementScale.X));
                UIElementProperties.SetBaseScaleY(path, Convert.ToDouble(ElementScale.Y));
            }
            catch (Exception ex)
            {
                log.Debug("SimpleLine::RenderContent:Error occured while processing stroke elements");
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }

            return path;
        }
    }

    public class SimpleDocument : ContentBase, IRenderContent
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SimpleDocument));

        [JsonProperty("thumbnail", NullValueHandling = NullValueHandling.Ignore)]
        public Thumbnail Thumbnail { get; set; }

        [JsonProperty("fileName", NullValueHandling = NullValueHandling.Ignore)]
        public string FileName { get; set; }

        /// <summary>
        /// Bound as a Uri; the Office branch passes it on as is, the PDF branch passes its string
        /// form.
        /// </summary>
        [JsonProperty("s3Url", NullValueHandling = NullValueHandling.Ignore)]
        public Uri S3Url { get; set; }

        [JsonProperty("fileFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string FileFormat { get; set; }

        [JsonProperty("fileType", NullValueHandling = NullValueHandling.Ignore)]
        public string FileType { get; set; }

        [JsonProperty("mimeType", NullValueHandling = NullValueHandling.Ignore)]
        public string MimeType { get; set; }

        /// <summary>
        /// FileFormat must not be null, because these checks sit outside the try blocks. Matching
        /// is by substring, and the Office patterns are tested first; a format that matches none of
        /// them returns null without creating a viewer.
        /// </summary>
        public FrameworkElement RenderContent()
        {
            if (FileFormat.Contains("document/doc") || FileFormat.Contains("document/xls") || FileFormat.Contains("document/ppt"))
            {
                OfficeViewer document = null;

                try
                {
                    // Created with an empty string; the file is loaded afterwards, and only when
                    // S3Url is set.
                    document = new OfficeViewer(string.Empty);
                    document.Tag = ElementId;

                    var scaledPosition = DispUtil.DevicePixelsToDisplayPixels(this.ElementBounds.X, this.ElementBounds.Y);
                    TransformHelper.Transform(document, scaledPosition.Item1, scaledPosition.Item2, Convert.ToDouble(ElementAngle), this.ElementScale.X, this.ElementScale.Y);
                    UIElementProperties.SetPageProperty(document, PageId);
                    UIElementProperties.SetBaseAngle(document, Convert.ToDouble(ElementAngle));

                    if (S3Url != null && !string.IsNullOrEmpty(S3Url.ToString()))
                    {
                        // Without Office installed the viewer is never loaded and shows a red
                        // notice in its loading text instead.
                        if (FileImporter.IsOfficeInstalled())
                        {
                            document.LoadDocument(S3Url, FileFormat);
                        }
                        else
                        {
                            document.LoadingText.Text = "Please install Microsoft Office to view this file.";
                            document.LoadingText.FontSize = 20;
                            document.LoadingText.Foreground = System.Windows.Media.Brushes.Red;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("SimpleDocument::RenderContent:Error occured while processing document");
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }

                // If an exception occurs after construction, the partly set-up viewer is still
                // returned; if the constructor itself threw, null is returned.
                return document;
            }
            else if (FileFormat.Contains("document/pdf"))
            {
                PDFViewer document = null;

                try
                {
                    document = new PDFViewer(string.Empty, 695, 355);
                    document.Tag = ElementId;

                    var scaledPosition = DispUtil.DevicePixelsToDisplayPixels(this.ElementBounds.X, this.ElementBounds.Y);
                    TransformHelper.Transform(document, scaledPosition.Item1, scaledPosition.Item2, Convert.ToDouble(ElementAngle), this.ElementScale.X, this.ElementScale.Y);
                    UIElementProperties.SetPageProperty(document, PageId);
                    UIElementProperties.SetBaseAngle(document, Convert.ToDouble(ElementAngle));

                    if (S3Url != null && !string.IsNullOrEmpty(S3Url.ToString()))
                    {
                        // Unlike the Office branch, there is no installation check here, and the
                        // URL is passed as a string.
                        document.LoadDocument(S3Url.ToString());
                    }
                }
                catch (Exception ex)
                {
                    log.Debug("SimpleDocument::RenderContent:Error occured while processing document");
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }

                return document;
            }
            else
            {
                return null;
            }
        }
    }
}
