/*
 * Serializes an element held by a GroupCanvas into a Newtonsoft JObject that describes it as a
 * polyline, image, video, text or document item, or builds a removal message keyed by the
 * element's Tag. GetJSON picks a converter by the element's runtime type and decides which
 * position to report. Each private converter fills a model object with the element's id, page,
 * size and style, and converts positions and sizes through DispUtil.DisplayPixelsToDevicePixels.
 * It then sets fixed values for creator, z-order, lock and grouping, and stamps the current UTC
 * ticks. Shapes are flattened into one space-separated "x y" coordinate string, and closed
 * outlines repeat their first point. Some converters write back to the element: text and unsized
 * polygons store a base width and height, and edited ellipses clear their flag, so a later
 * conversion of the same element can differ.
 */
using System;
using TELVAREN.WPF.Controls.Composition;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Shapes;
using System.Windows.Ink;
using System.Windows.Input;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.SearchLogic;
using MimeMapping;
using TELVAREN.WPF.Controls.Arrow;
using TELVAREN.Utils.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TELVAREN.WPF.Controls.JSONParser
{
    /// <summary>
    /// Holds only static methods and no fields, so it keeps no state between calls; any state lives
    /// in the attached properties of the elements.
    /// </summary>
    public class ElementConverter
    {
        /// <summary>
        /// Builds a removal message for the element at index 0 of gc. The element's Tag string
        /// becomes ElementId, so a null canvas, a null result from Get or an untagged element
        /// yields null instead of a message.
        /// </summary>
        public static JObject GetRemoveJSON(GroupCanvas gc)
        {
            if (gc == null)
                return null;

            var fel = gc.Get( 0);
            if (fel != null)
            {
                ItemRemoveElements jsonObj = new ItemRemoveElements();
                if (fel.Tag == null)
                {
                    return null;
                }
                // Type is the fixed marker "remove"; JObject.FromObject then serializes the
                // model's public properties.
                jsonObj.ElementId = fel.Tag.ToString();
                jsonObj.Type = "remove";
                return JObject.FromObject(jsonObj);
            }
            return null;
        }

        // Convert Element In JSON Format
        public static JObject GetJSON(GroupCanvas gc, int index=0)
        {
            // check if transformation is there 
            if (gc != null)
            {
                // index picks which child of the canvas is converted; a null result from Get falls
                // through to the final null return.
                var fel = gc.Get( index);
                if (fel != null)
                {
                    // Type checks run in order and the first match wins. Each branch hands the
                    // element and a position to one converter, and an element type that no branch
                    // matches yields null.
                    if(fel is Path || fel is Polygon || fel is CenteredEllipse || fel is ArrowPolyline)
                    {
                        // With more than one child, the reported position comes from the last
                        // child's render transform instead of the canvas base position.
                        if(gc.Count >1)
                        {
                            var translatedTransform  =  gc.Get(gc.Count - 1).RenderTransform;
                            // Transform.Value is the transform as a matrix, and OffsetX/OffsetY
                            // are its translation part. A pure TranslateTransform of (40, 25)
                            // gives the point (40, 25), and an identity transform gives (0, 0).
                            var clipTransformPoint = new Point(translatedTransform.Value.OffsetX, translatedTransform.Value.OffsetY);
                            return ConvertPolyLine(fel, clipTransformPoint);
                        }
                        return ConvertPolyLine(fel,gc.BasePosition);
                    }
                    else if(fel is Ellipse)
                    {
                        // Plain Ellipse elements always use the base position, even when the
                        // canvas holds several children.
                        return ConvertPolyLine(fel, gc.BasePosition);
                    }
                    else if(fel is NRectImage || fel is NEllipseImage || fel is NFreeFormImage)
                    {
                        return ConvertImage(fel, gc.BasePosition);
                    }
                    else if(fel is NVideo || fel is YoutubeVideo || fel is HttpsVideo)
                    {
                        return ConvertVideo(fel,gc.BasePosition);
                    }
                    else if(fel is TextBlock)
                    {
                        return ConvertText(fel, gc.BasePosition);
                    }else if( fel is OfficeViewer || fel is PDFViewer)
                    {
                        return ConvertDocument(fel, gc.BasePosition);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Shared serializer for all outline shapes. Each branch reads the stroke colour and
        /// thickness, computes the size into orgBound and appends converted points to str; the tail
        /// then copies these into a SimpleLine with fixed defaults. The Stroke must be a
        /// SolidColorBrush and Tag must be set, since both are dereferenced without checks.
        /// </summary>
        private static JObject ConvertPolyLine(FrameworkElement fel, Point position)
        {
            SimpleLine line = new SimpleLine();
            if (fel == null)
               return null;

            line.ElementId = fel.Tag.ToString();
            line.ElementScale = new Scale();
            line.ElementScale.X = 1;
            line.ElementScale.Y = 1;
            line.ElementType = "polyline";
            line.Type = "polyline";
            var color = Colors.Black;
            // position is the top-left placement passed from GetJSON; it is converted for
            // ElementBounds X and Y, while Width and Height are filled after the type branch.
            var bounds = DispUtil.DisplayPixelsToDevicePixels(position.X, position.Y);
            line.ElementBounds = new Bounds();
            line.ElementBounds.X = bounds.Item1;
            line.ElementBounds.Y = bounds.Item2;

            // check for different type of element
            dynamic orgBound = null;
            Stroke stroke = null;
            // str collects converted coordinates as "x y " pairs, each followed by a space. Two
            // points converted to (10, 20) and (30, 40) give "10 20 30 40 " with a trailing space;
            // double.ToString follows the current culture's number format.
            string str = "";

            if (fel is Path)
            {
                color = ((fel as Path).Stroke as SolidColorBrush).Color;
                line.ElementSize = (fel as Path).StrokeThickness;
                // The size comes from the BaseWidth/BaseHeight attached properties rather than
                // from the geometry.
                orgBound = DispUtil.DisplayPixelsToDevicePixels(UIElementProperties.GetBaseWidth(fel), UIElementProperties.GetBaseHeight(fel));
                // check if its a line
                if ((fel as Path).Data is LineGeometry)
                {
                    // A LineGeometry serializes as exactly its start point and end point.
                    PointCollection pc = new PointCollection();
                    pc.Add( ((fel as Path).Data as LineGeometry).StartPoint);
                    pc.Add(((fel as Path).Data as LineGeometry).EndPoint);
                    if (pc.Count == 0)
                        return null;
                    foreach (Point point in pc)
                    {
                        var series = DispUtil.DisplayPixelsToDevicePixels(point.X, point.Y);
                        str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                    }
                }
                else
                {
                    // Any other geometry is flattened to line segments and turned into an ink
                    // Stroke. Its stylus points become the coordinate list, and a null Stroke
                    // aborts the conversion with null.
                    stroke = GeometryHelper.ConvertGeometryToStroke((fel as Path).Data.GetFlattenedPathGeometry());
                    if (stroke == null)
                        return null;
                    foreach (StylusPoint point in stroke.StylusPoints)
                    {
                        var series = DispUtil.DisplayPixelsToDevicePixels(point.X, point.Y);
                        str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                    }
                }
                // Paths are reported as open strokes; every other branch sets IsShape to true.
                line.IsShape = false;
            }
            else if (fel is ArrowPolyline)
            {
                color = ((fel as ArrowPolyline).Stroke as SolidColorBrush).Color;
                line.ElementSize = (fel as ArrowPolyline).StrokeThickness;
                orgBound = DispUtil.DisplayPixelsToDevicePixels(UIElementProperties.GetBaseWidth(fel), UIElementProperties.GetBaseHeight(fel));
                PointCollection pc;
                // Without arrow heads the polyline's own points are used. With any other ArrowEnds
                // value only Points[0] and Points[1] are read and expanded by GetArrowPoints into
                // the shaft and its barbs.
                if ((fel as ArrowPolyline).ArrowEnds == ArrowEnds.None)
                    pc = (fel as ArrowPolyline).Points;
                else
                    pc = GetArrowPoints((fel as ArrowPolyline).Points[0], (fel as ArrowPolyline).Points[1]);
                if (pc.Count == 0)
                    return null;
                foreach(Point point in pc)
                {
                    var series = DispUtil.DisplayPixelsToDevicePixels(point.X, point.Y);
                    str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                }
                line.IsShape = true;
            }
            else if (fel is Polygon)
            {
                color = ((fel as Polygon).Stroke as SolidColorBrush).Color;
                line.ElementSize = (fel as Polygon).StrokeThickness;
                // A polygon with no base size stores its DesiredSize from the last layout measure
                // on the element, so both this conversion and later ones report that size.
                if (UIElementProperties.GetBaseWidth(fel) == 0 || UIElementProperties.GetBaseHeight(fel) == 0)
                {
                    UIElementProperties.SetBaseWidth(fel, (fel as Polygon).DesiredSize.Width);
                    UIElementProperties.SetBaseHeight(fel, (fel as Polygon).DesiredSize.Height);
                }
                orgBound = DispUtil.DisplayPixelsToDevicePixels(UIElementProperties.GetBaseWidth(fel), UIElementProperties.GetBaseHeight(fel));
                PointCollection pc = (fel as Polygon).Points;
                if (pc.Count == 0)
                    return null;
                foreach (Point point in pc)
                {
                    var series = DispUtil.DisplayPixelsToDevicePixels(point.X, point.Y);
                    str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                }
                // The first vertex is appended again to close the outline, so a triangle A, B, C
                // serializes as A B C A.
                var startPoint = DispUtil.DisplayPixelsToDevicePixels(pc[0].X, pc[0].Y);
                str = str + startPoint.Item1.ToString() + " " + startPoint.Item2.ToString() + " ";
                line.IsShape =true ;
            }
            else if (fel is CenteredEllipse)
            {
                color = ((fel as CenteredEllipse).Stroke as SolidColorBrush).Color;
                line.ElementSize = (fel as CenteredEllipse).StrokeThickness;
                // The rendered geometry is flattened into stylus points, and the size comes from
                // the bounds of that stroke rather than from the base size properties.
                stroke = GeometryHelper.ConvertGeometryToStroke((fel as CenteredEllipse).RenderedGeometry.GetFlattenedPathGeometry());
                if (stroke == null)
                    return null;
                orgBound = DispUtil.DisplayPixelsToDevicePixels(stroke.GetBounds().Width, stroke.GetBounds().Height);
                foreach (StylusPoint point in stroke.StylusPoints)
                {
                    var series = DispUtil.DisplayPixelsToDevicePixels(point.X, point.Y);
                    str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                }
                // StylusPoints[0] is repeated to close the ring, as for polygons.
                var startPoint = DispUtil.DisplayPixelsToDevicePixels(stroke.StylusPoints[0].X, stroke.StylusPoints[0].Y);
                str = str + startPoint.Item1.ToString() + " " + startPoint.Item2.ToString() + " ";
                line.IsShape = true;
            }
            else if(fel is Ellipse)
            {
                color = ((fel as Ellipse).Stroke as SolidColorBrush).Color;
                line.ElementSize = (fel as Ellipse).StrokeThickness;
                // The geometry comes from the EllipseGeometry attached property on the element.
                stroke = GeometryHelper.ConvertGeometryToStroke(UIElementProperties.GetEllipseGeometry(fel));
                if (stroke == null)
                    return null;
                // An edited ellipse's points are used as they are, and the edited flag is then
                // cleared, so the next conversion of the same element takes the shifting path
                // below.
                if (UIElementProperties.GetIsEditedElement(fel))
                {
                    foreach (StylusPoint point in stroke.StylusPoints)
                    {
                        var series = DispUtil.DisplayPixelsToDevicePixels(point.X, point.Y);
                        str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                    }
                    var startPoint = DispUtil.DisplayPixelsToDevicePixels(stroke.StylusPoints[0].X, stroke.StylusPoints[0].Y);
                    str = str + startPoint.Item1.ToString() + " " + startPoint.Item2.ToString() + " ";
                    UIElementProperties.SetIsEditedElement(fel, false);
                }
                else
                {
                    // orgX and orgY start at the first point and end as the largest X and the
                    // largest Y among all points.
                    double orgX = stroke.StylusPoints[0].X;
                    double orgY = stroke.StylusPoints[0].Y;
                    foreach (StylusPoint point in stroke.StylusPoints)
                    {
                        if (point.X > orgX)
                            orgX = point.X;
                        if (point.Y > orgY)
                            orgY = point.Y;
                    }
                    // Each point is shifted by those maxima. For a geometry centred on (0, 0) with
                    // radii 50 and 30 the maxima are about (50, 30), so X moves from -50..50 to
                    // about 0..100 and Y from -30..30 to about 0..60.
                    foreach (StylusPoint point in stroke.StylusPoints)
                    {
                        var series = DispUtil.DisplayPixelsToDevicePixels(point.X + orgX, point.Y + orgY);
                        str = str + series.Item1.ToString() + " " + series.Item2.ToString() + " ";
                    }
                    var startPoint = DispUtil.DisplayPixelsToDevicePixels(stroke.StylusPoints[0].X + orgX, stroke.StylusPoints[0].Y + orgY);
                    str = str + startPoint.Item1.ToString() + " " + startPoint.Item2.ToString() + " ";
                }
                // Both ellipse paths report the unshifted bounds of the stroke as the size.
                orgBound = DispUtil.DisplayPixelsToDevicePixels(stroke.GetBounds().Width, stroke.GetBounds().Height);
                line.IsShape = true;
            }
            // orgBound is dynamic and holds the tuple returned by DispUtil, so Item1 and Item2 are
            // bound at run time.
            line.Stroke = str;
            line.ElementBounds.Width = orgBound.Item1;
            line.ElementBounds.Height = orgBound.Item2;
            // For a colour built with FromArgb, ColorTranslator.ToHtml gives "#RRGGBB" and drops
            // alpha, so opacity is sent separately: alpha 128 gives 128/255 ≈ 0.502, and alpha 255
            // gives 1.
            string html = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
            line.ElementColor =  html;
            line.ElementOpacity = color.A/255d;
            line.PageId = UIElementProperties.GetPageProperty(fel);
            line.ElementAngle = 0;
            // Lines are always sent unfilled, and the creator, z-order, lock and grouping fields
            // below are fixed values.
            line.Fill = new Fill();
            line.Fill.Filled = false;
            line.Fill.Color = "";
            line.Fill.Opacity = 1;
            line.CreatorId = "1";
            line.CreatorName = "1";
            // Timestamp counts 100-nanosecond ticks of UTC time from DateTime.MinValue.
            line.Timestamp = DateTime.UtcNow.Ticks;
            line.ZIndex = 0;
            line.IsLocked = false;
            line.GroupId = "";
            line.GroupingEnabled =false;
            return JObject.FromObject(line);
        }

        /// <summary>
        /// Turns a shaft from start to end into the point list start, end, p1, end, p2, end, so a
        /// polyline through these points draws the shaft and returns to the tip after each barb.
        /// For start (0, 0) and end (10, 0), the unit direction is (1, 0), arrowEnd1 is (-5, 5), p1
        /// is (5, 5) and p2 is (5, -5).
        /// </summary>
        public static PointCollection GetArrowPoints(Point start, Point end)
        {
            PointCollection arrowPolygon = new PointCollection();

            var dX = end.X - start.X; var dY = end.Y - start.Y;
            var distance = Math.Sqrt(dX * dX + dY * dY);
            // Normalizing makes the barb size independent of the shaft length. When start equals
            // end, distance is zero and the barb coordinates become NaN.
            dX /= distance; dY /= distance;
            var pixelsForLineEnd = 5;
            // arrowEnd1 points back along the shaft and to one side, and is 5√2 ≈ 7.07 pixels
            // long. p2 uses the same vector turned a quarter turn, which mirrors it across the
            // shaft.
            var arrowEnd1 = new Vector(pixelsForLineEnd * (-dY - dX), pixelsForLineEnd * (dX - dY));
            Point p1 = new Point
            {
                X = end.X + arrowEnd1.X,
                Y = end.Y + arrowEnd1.Y
            };
            Point p2 = new Point
            {
                X = end.X - arrowEnd1.Y,
                Y = end.Y + arrowEnd1.X
            };
            arrowPolygon.Add(start);
            arrowPolygon.Add(end);
            arrowPolygon.Add(p1);
            arrowPolygon.Add(end);
            arrowPolygon.Add(p2);
            arrowPolygon.Add(end);
            return arrowPolygon;
        }


        // This method is used internally to strip the file path of a MediaElement and return the url without
        // local file format
        private static string FindImageUrl(string p)
        {
            if (string.IsNullOrEmpty(p))
                return "";
            // Local file URIs also yield an empty string, so only non-file URIs come back, in the
            // form Uri.ToString produces. A string that is not an absolute URI makes the Uri
            // constructor throw.
            if (new Uri(p).IsFile)
                return "";
            return new Uri(p).ToString();
        }


        // convert image into json format
        private static JObject ConvertImage(FrameworkElement fel, Point position)
        {
            // Serializes the three image element types as "image" items; position supplies X and
            // Y, and the element's own Width and Height supply the size.
            SimpleImage simple = new SimpleImage();

            if (fel == null)
                return null;
            simple.ElementId = fel.Tag.ToString();
            simple.ElementScale = new Scale();
            simple.ElementScale.X = 1;
            simple.ElementScale.Y = 1;
            simple.ElementType = "image";
            simple.Type = "image";

            var bounds = DispUtil.DisplayPixelsToDevicePixels(position.X, position.Y);
            simple.ElementBounds = new Bounds();
            simple.ElementBounds.X = bounds.Item1;
            simple.ElementBounds.Y = bounds.Item2;
            dynamic orgBound = null;
            // Only rectangle images carry storage metadata and a URL. The MetaData key and bucket
            // are copied into a new MetaDataInfo, and S3Url is the source path only when
            // IsCloudImage is set.
            if (fel is NRectImage)
            {
                NRectImage image = fel as NRectImage;
                orgBound = DispUtil.DisplayPixelsToDevicePixels(image.Width, image.Height);
                if (image.MetaData != null)
                {
                    simple.MetaData = new MetaDataInfo { Key = image.MetaData.Key, Bucket = image.MetaData.Bucket };
                }
                simple.S3Url = image.IsCloudImage ? image.SrcPath : string.Empty;
            }
            else
            {
                // Ellipse and free-form images send only their size; S3Url is empty and MetaData
                // is left unset.
                if (fel is NEllipseImage)
                {
                    orgBound = DispUtil.DisplayPixelsToDevicePixels((fel as NEllipseImage).Width, (fel as NEllipseImage).Height);
                }
                else if (fel is NFreeFormImage)
                {
                    orgBound = DispUtil.DisplayPixelsToDevicePixels((fel as NFreeFormImage).Width, (fel as NFreeFormImage).Height);
                }
                simple.S3Url = string.Empty;
            }
            // GetJSON routes only these three types here, so orgBound is assigned before it is
            // read. An unset WPF Width or Height is NaN and goes into the conversion as NaN.
            simple.ElementBounds.Width = orgBound.Item1;
            simple.ElementBounds.Height = orgBound.Item2;
            // File name, format and thumbnail URL are sent empty for images.
            simple.FileFormat = "";
            simple.FileName = "";
            simple.Thumbnail = new Thumbnail
            {
                Url = string.Empty
            };
            simple.PageId = UIElementProperties.GetPageProperty(fel);
            simple.ElementAngle = 0;
            simple.CreatorId = "1";
            simple.CreatorName = "1";
            simple.Timestamp = DateTime.UtcNow.Ticks;
            simple.ZIndex = 0;
            simple.IsLocked = false;
            simple.GroupId = "";
            simple.GroupingEnabled = false;
            return JObject.FromObject(simple);
        }

        /// <summary>
        /// Serializes the three video element types: NVideo and HttpsVideo become "video" items,
        /// and YoutubeVideo becomes a "youtube" item.
        /// </summary>
        private static JObject ConvertVideo(FrameworkElement fel, Point position)
        {
            SimpleVideo simple = new SimpleVideo();
            if (fel == null)
                return null;
            simple.ElementId = fel.Tag.ToString();
            simple.ElementScale = new Scale();
            simple.ElementScale.X = 1;
            simple.ElementScale.Y = 1;
            simple.ElementBounds = new Bounds();
            var bounds = DispUtil.DisplayPixelsToDevicePixels(position.X, position.Y);
            simple.ElementBounds.X = bounds.Item1;
            simple.ElementBounds.Y = bounds.Item2;
            dynamic orgBound = null;
            // NVideo sends no URL, only its storage metadata when that is present.
            if (fel is NVideo)
            {
                NVideo video = fel as NVideo;
                simple.ElementType = "video";
                simple.Type = "video";
                orgBound = DispUtil.DisplayPixelsToDevicePixels(video.Width, video.Height);
                simple.S3Url = string.Empty;
                if (video.MetaData != null)
                {
                    simple.MetaData = new MetaDataInfo { Key = video.MetaData.Key, Bucket = video.MetaData.Bucket };
                }
            }
            else if (fel is HttpsVideo)
            {
                HttpsVideo video = fel as HttpsVideo;
                simple.ElementType = "video";
                simple.Type = "video";
                orgBound = DispUtil.DisplayPixelsToDevicePixels(video.Width, video.Height);
                // HttpsVideo sends its Path as S3Url.
                simple.S3Url = video.Path;
                if (video.MetaData != null)
                {
                    simple.MetaData = new MetaDataInfo { Key = video.MetaData.Key, Bucket = video.MetaData.Bucket };
                }
            }
            else if (fel is YoutubeVideo)
            {
                // YouTube elements get their own element type and also pass Path as S3Url.
                simple.ElementType = "youtube";
                simple.Type = "youtube";
                YoutubeVideo yt = fel as YoutubeVideo;
                orgBound = DispUtil.DisplayPixelsToDevicePixels(yt.Width, yt.Height);
                simple.S3Url = yt.Path;
                if (yt.MetaData != null)
                {
                    simple.MetaData = new MetaDataInfo { Key = yt.MetaData.Key, Bucket = yt.MetaData.Bucket };
                }
            }
            // As in ConvertImage, only the three matched types reach this method, so orgBound is
            // set before it is read.
            simple.ElementBounds.Width = orgBound.Item1;
            simple.ElementBounds.Height = orgBound.Item2;
            simple.FileFormat = "";
            simple.FileName = "";
            simple.Thumbnail = new Thumbnail
            {
                Url = string.Empty
            };
            // MimeType, file name, format and thumbnail URL are left empty for videos.
            simple.MimeType = string.Empty;
            simple.PageId = UIElementProperties.GetPageProperty(fel);
            simple.ElementAngle = 0;
            simple.CreatorId = "1";
            simple.CreatorName = "1";
            simple.Timestamp = DateTime.UtcNow.Ticks;
            simple.ZIndex = 0;
            simple.IsLocked = false;
            simple.GroupId = "";
            simple.GroupingEnabled = false;
            return JObject.FromObject(simple);
        }


        /// <summary>
        /// Serializes a TextBlock as a "text" item, copying its text, colour, size, style,
        /// decorations, weight and wrapping. Foreground must be a SolidColorBrush.
        /// </summary>
        private static JObject ConvertText(FrameworkElement fel, Point position)
        {
            SimpleText simple = new SimpleText();
            TextBlock textBlock = fel as TextBlock;
            if (fel == null)
                return null;
            simple.ElementId = fel.Tag.ToString();
            simple.ElementScale = new Scale();
            simple.ElementScale.X = 1;
            simple.ElementScale.Y = 1;
            simple.ElementType = "text";
            simple.Type = "text";
            var color = (textBlock.Foreground as SolidColorBrush).Color;
            string html = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B));
            simple.ElementColor =  html;
            // The font size uses the text-specific conversion and is rounded with Math.Round's
            // default round-to-even rule, so 12.5 becomes 12 and 13.5 becomes 14.
            double pixelSize = DispUtil.DisplayPixelsToDevicePixelsText(textBlock.FontSize);
            simple.ElementSize = Math.Round(pixelSize);
            simple.Text = textBlock.Text;
            // Only Italic maps to "italic"; Oblique and Normal both give "normal".
            if (textBlock.FontStyle == FontStyles.Italic)
                simple.FontStyle = "italic";
            else
                simple.FontStyle = "normal";
            simple.FontUnderline = false;
            simple.Strikethrough = false;
            simple.WordWrap = false;
            simple.FontFamily = "";
            // Both flags start false. Any decoration at the underline or strikethrough location
            // sets its flag, and overline and baseline decorations are ignored.
            foreach (TextDecoration ann in textBlock.TextDecorations)
            {
                if (ann.Location == TextDecorationLocation.Underline)
                    simple.FontUnderline = true;
                if (ann.Location == TextDecorationLocation.Strikethrough)
                    simple.Strikethrough = true;
            }
            // ToOpenTypeWeight gives the numeric weight, such as 400 for Normal and 700 for Bold.
            simple.FontWeight = textBlock.FontWeight.ToOpenTypeWeight();
            // Only TextWrapping.Wrap sets WordWrap; WrapWithOverflow and NoWrap leave it false.
            if (textBlock.TextWrapping == TextWrapping.Wrap)
                simple.WordWrap = true;
            simple.ElementBounds = new Bounds();
            var bounds = DispUtil.DisplayPixelsToDevicePixels(position.X, position.Y);
            simple.ElementBounds.X = bounds.Item1;
            simple.ElementBounds.Y = bounds.Item2;
            // The current Width and Height are stored as the element's base size, and later reads
            // of BaseWidth/BaseHeight see these values.
            UIElementProperties.SetBaseWidth(textBlock, textBlock.Width);
            UIElementProperties.SetBaseHeight(textBlock, textBlock.Height);
            var orgBound = DispUtil.DisplayPixelsToDevicePixels(textBlock.Width, textBlock.Height);
            // Width uses the text-specific conversion, the same one used for the font size, while
            // Height takes Item2 of the general conversion.
            simple.ElementBounds.Width = DispUtil.DisplayPixelsToDevicePixelsText(textBlock.Width);
            simple.ElementBounds.Height = orgBound.Item2;
            simple.PageId = UIElementProperties.GetPageProperty(fel);
            simple.ElementAngle = 0;
            simple.CreatorId = "1";
            simple.CreatorName = "1";
            simple.Timestamp = DateTime.UtcNow.Ticks;
            simple.ZIndex = 0;
            simple.IsLocked = false;
            simple.GroupId = "";
            simple.GroupingEnabled = false;
            return JObject.FromObject(simple);
        }

        /// <summary>
        /// Serializes Office and PDF viewers as "document" items, with a format tag, the file name
        /// taken from the viewer path and a MIME type derived from that name.
        /// </summary>
        private static JObject ConvertDocument(FrameworkElement fel, Point position)
        {
            SimpleDocument  doc = new SimpleDocument();
            if (fel == null)
                return null;
            doc.ElementId = fel.Tag.ToString();
            doc.ElementScale = new Scale();
            doc.ElementScale.X = 1;
            doc.ElementScale.Y = 1;
            doc.ElementBounds = new Bounds();
            var bounds = DispUtil.DisplayPixelsToDevicePixels(position.X, position.Y);
            doc.ElementBounds.X = bounds.Item1;
            doc.ElementBounds.Y = bounds.Item2;
            doc.ElementType = "document";
            doc.Type = "document";
            dynamic orgBound = null;

            if (fel is OfficeViewer)
            {
                OfficeViewer viewer = fel as OfficeViewer;
                // Each Office file type gets a fixed format tag whatever the file's extension, so
                // a .docx file is still tagged "document/doc". A FileType outside these three
                // cases leaves FileFormat and FileName unset.
                switch ((fel as OfficeViewer).FileType)
                {
                    case FileTypes.Word:
                        doc.FileFormat = "document/doc";
                        // Path.GetFileName keeps only the last path segment, so a path ending in
                        // \docs\plan.docx gives "plan.docx".
                        doc.FileName = System.IO.Path.GetFileName( viewer.Path);
                        break;
                    case FileTypes.Excel:
                        doc.FileFormat = "document/xls";
                        doc.FileName = System.IO.Path.GetFileName(viewer.Path);
                        break;
                    case FileTypes.PowerPoint:
                        doc.FileFormat = "document/ppt";
                        doc.FileName = System.IO.Path.GetFileName(viewer.Path);
                        break;
                }
                orgBound = DispUtil.DisplayPixelsToDevicePixels((fel as OfficeViewer).Width, (fel as OfficeViewer).Height);
            }
            else if (fel is PDFViewer)
            {
                doc.FileFormat = "document/pdf";
                doc.FileName = System.IO.Path.GetFileName(((fel as PDFViewer)).Path);
                orgBound = DispUtil.DisplayPixelsToDevicePixels((fel as PDFViewer).Width, (fel as PDFViewer).Height);
            }
            // Unlike the image and video converters, this method checks orgBound, so a viewer of
            // neither type leaves Width and Height at their defaults instead of failing.
            if (orgBound != null)
            {
                doc.ElementBounds.Width = orgBound.Item1;
                doc.ElementBounds.Height = orgBound.Item2;
            }
            // The MIME type is looked up from the file name's extension; for example, "report.pdf"
            // gives "application/pdf".
            doc.MimeType = MimeUtility.GetMimeMapping(doc.FileName);
            doc.Thumbnail = new Thumbnail
            {
                Url = string.Empty
            };
            doc.PageId = UIElementProperties.GetPageProperty(fel);
            doc.ElementAngle = 0;
            doc.CreatorId = "1";
            doc.CreatorName = "1";
            doc.Timestamp = DateTime.UtcNow.Ticks;
            doc.ZIndex = 0;
            doc.IsLocked = false;
            doc.GroupId = "";
            doc.GroupingEnabled = false;
            return JObject.FromObject(doc);
        }
    }
}
