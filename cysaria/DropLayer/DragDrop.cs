/*
 * Turns data dropped onto the scratch pad into WPF elements and hands each one to subscribers of
 * Dropped. ParserData reads only the formats stored natively in the IDataObject given to the
 * constructor and keeps HTML and plain text. It then raises Dropped once for the text, as a
 * wrapped TextBlock, and once per <img> source found in the HTML. GetHtmlImages supplies the image
 * sources, ParseText builds the sized text block, and DropElement is where the events are raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using TELVAREN.WPF.Controls.Images;


namespace TELVAREN.QUATELOR.ScratchPad.DropLayer
{
    public class DragDropParser
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DragDropParser));

        /// <summary>
        /// Set once by the constructor; ParserData only reads from it, so it can be called again on
        /// the same data.
        /// </summary>
        private IDataObject DropData;

        /// <summary>
        /// Can fire several times per ParserData call: once for the text and once per image.
        /// </summary>
        public event EventHandler<FrameworkElement> Dropped;
        public DragDropParser(IDataObject data)
        {
            this.DropData = data;
           
            
        }
        /// <summary>
        /// Collects the supported formats into DropContent records, then builds elements from them;
        /// nothing is returned, and results leave only through Dropped.
        /// </summary>
        public void ParserData()
        {
            List<DropContent> _Contents = new List<DropContent>();

            // Passing false asks only for formats the data is actually stored in, not ones WPF
            // could convert to, so each native format is visited once.
            List<string> formats = this.DropData.GetFormats(false).ToList();

            
            _Contents = new List<DropContent>();

            

            foreach (var f in formats)
            {
                DropContent dataContent = new DropContent { DataFormatName = f };

                // Format names other than these two leave Content null, so the check below
                // discards them.
                switch (f)             
                {
                    case "HTML Format":
                        dataContent.Format = DataFormat.Html;
                        dataContent.Content = this.DropData.GetData(DataFormats.Html, true);
                        // GetHtmlImages returns null when the HTML has no matching <img> tag,
                        // which later makes the HTML branch skip this record.
                        dataContent.HttpSourceImages = this.GetHtmlImages(dataContent.Content.ToString());
                        break;
                    case "Text":
                        dataContent.Format = DataFormat.Text;
                        dataContent.Content = this.DropData.GetData(DataFormats.Text, true);                       
                        break;                                        
                }
              
                if (dataContent.Content != null)
                {
                    _Contents.Add(dataContent);
                }
                
            }

            FrameworkElement result = null;

            foreach (var r in _Contents)
            {
              
                if (r.Format.Equals(DataFormat.Text))
                {
                    if (r.Content != null && !string.IsNullOrEmpty(r.Content.ToString()))
                    {
                       
                        // The query takes the first Text record in the list; with a single native
                        // Text format that is r itself.
                        var text = from txt in _Contents
                                   where (txt.Format == DataFormat.Text)
                                   select txt.Content as string;
                        string str = text.FirstOrDefault();
                        result = ParseText(str);
                        this.DropElement(result);

                    }

                }
                else if (r.Format.Equals(DataFormat.Html))
                {
                    // HTML without images produces no element; its markup is not rendered as text.
                    if ((r.Content != null) & (r.HttpSourceImages != null))
                    {
                        var imageThumbnailsUriresult = from res in _Contents
                                                       where (res.Format == DataFormat.Html) & (res.HttpSourceImages != null)
                                                       select res.HttpSourceImages;
                        // Flattens the source lists of every HTML record into one list of URIs.
                        List<string> thumbnailUris = imageThumbnailsUriresult.SelectMany(img => img).ToList();

                        // A failure on one image is logged and ends the loop, so images after it
                        // are not dropped, while those already raised stay.
                        try
                        {
                            foreach (var uri in thumbnailUris)
                            {
                                // Any source containing "http" is handed to NRectImage as a URI.
                                if (uri.Contains("http"))
                                {
                                    result = new NRectImage(uri);
                                    this.DropElement(result);
                                }
                                else
                                {
                                    // Everything after the first comma is decoded, e.g. "abc,XYZ"
                                    // gives index 4 and payload "XYZ"; with no comma IndexOf gives
                                    // -1, so startindex is 0 and the whole string is used.
                                    var startindex = uri.IndexOf(",") + 1;
                                   

                                    result = new NRectImage(NImageHelper.GetBitmapImageFromString(uri.Substring(startindex), 60));
                                    this.DropElement(result);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Debug($"DragDropParser::ParserData:Error occured while processing dropped data");
                            log.Debug(ex.Message);
                            log.Debug(ex.StackTrace);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Null elements are skipped, so builders may return null without raising the event.
        /// </summary>
        private void DropElement(FrameworkElement element)
        {
            if (element != null)
            {
                this.Dropped.Invoke(this, element);
            }
        }

        /// <summary>
        /// Sizes the block to its text: natural single-line width, capped at 70% of the screen
        /// width, with wrapping taking over past the cap.
        /// </summary>
        private FrameworkElement ParseText(string text)
        {
            var dropTextBlock  = new TextBlock { Text = text, FontSize = 16, FontFamily = Application.Current.FindResource("Poppins") as FontFamily, MinWidth = 0 };
            dropTextBlock.TextWrapping = TextWrapping.Wrap;
            dropTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // E.g. with ScreenWidth 1920 the cap is 1344; text wanting 2000 gets width 1344, text
            // wanting 300 keeps 300.
            double maxWidth = TELVAREN.WPF.Controls.Helpers.StaticHelper.ScreenWidth * .7;
            dropTextBlock.Width = (dropTextBlock.DesiredSize.Width > maxWidth) ? maxWidth : dropTextBlock.DesiredSize.Width;
            dropTextBlock.Arrange(new Rect(0, 0, dropTextBlock.Width, dropTextBlock.Width));
            // The height is DesiredSize.Height truncated to a whole number, e.g. 21.28 becomes 21.
            dropTextBlock.Height = (int)dropTextBlock.DesiredSize.Height;
            return dropTextBlock;
            
            
        }

        /// <summary>
        /// Returns the double-quoted src value of each &lt;img&gt; tag, matched case-insensitively,
        /// or null rather than an empty list when there is none; single-quoted or unquoted src
        /// attributes are not captured.
        /// </summary>
        private List<string> GetHtmlImages(string HtmlSource)
        {
            MatchCollection matches = Regex.Matches(HtmlSource, "<img[^>]+src=\"([^\"]*)\"", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            if (matches.Count <= 0) return null;                        
            return matches.Cast<Match>().Select(x => x.Groups[1].ToString()).ToList();
        }

    }


    /// <summary>
    /// One format read from the dropped data: the raw content, its parsed kind, the format name as
    /// reported, and for HTML the image sources found in it.
    /// </summary>
    public class DropContent
    {
        public Object Content { get; set; }
        public DataFormat Format { get; set; }
        public string DataFormatName { get; set; }
        public List<string> HttpSourceImages { get; set; }
    }
}
