/*
 * Turns a search pin into canvas elements by querying node content through an AskEinsFacade and
 * raising an image-result-dropped event with them. The Search override stores the pin and, on the
 * widget's dispatcher, runs GetContents. GetContents sends a NodeQuery and maps each returned
 * image, video and text entry to an NRectImage, a YoutubeVideo or a TextBlock, in that order. The
 * ShowResults override then hands the stored list and pin to OnImageResultDropped. ItemPin and
 * ItemResults carry state between the two overrides, so ShowResults reports whatever the latest
 * non-blank Search left behind.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TELVAREN.Utils.IO;

using log4net;


using TELVAREN.WPF.Controls.Interfaces;
using System.Diagnostics;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Player;
using System.Runtime.Serialization.Json;

using TELVAREN.WPF.Controls.EinsHandler;

using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Class provide capability to searching content in freeform canvas
    /// </summary>
    public class AskEinsDropWidget : EinsSearchDropTarget, INotDeleteable
    {
        #region Properties

        /// <summary>
        /// Variables
        /// </summary>
        private delegate void SimpleDelegate();

        protected static readonly ILog log =
            LogManager.GetLogger(typeof(AskEinsDropWidget));

        #endregion

        #region Members

        /// <summary>
        /// Gets or sets the search entry pin -> place where
        /// item has been put
        /// </summary>
        string ItemPin { get; set; }

        /// <summary>
        /// Hold generic framework list
        /// </summary>
        private IList<FrameworkElement> ItemResults;

        /// <summary>
        /// Hold ask eins facade object
        /// </summary>
        AskEinsFacade AskEinsFacadeObj;

        #endregion
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="canvas"> canvas</param>
        /// <param name="transframe"> transform frame</param>
        /// <param name="thumbpath"> thumbnail path</param>
        public AskEinsDropWidget(INCanvas canvas, TransformFrame transframe, string thumbpath)
            : base(canvas, transframe)
        {
            // The thumbnail path may be relative or absolute; a malformed one makes the Uri
            // constructor throw before the facade is created.
            this.ThumbImage.Source = new BitmapImage(new Uri(thumbpath, UriKind.RelativeOrAbsolute));
            // The facade is created once per widget and reused by every GetContents call.
            AskEinsFacadeObj = new AskEinsFacade();
        }
        #endregion

        #region Functions

        /// <summary>
        /// Search content in free form canvas based on the selected content 
        /// </summary>
        /// <param name="searchpin"> Seach pin content</param>
        protected override void Search(string searchpin)
        {
            // Blank or whitespace pins are ignored, which leaves ItemPin and ItemResults from any
            // earlier search unchanged, so a later ShowResults reports those again.
            if (!string.IsNullOrWhiteSpace(searchpin))
            {
                ItemPin = searchpin;

                // Invoke runs the query synchronously on the UI thread, where GetContents can
                // create WPF elements and call Measure; Search returns only after ItemResults is
                // stored.
                this.Dispatcher.Invoke(new Action(
                    () =>
                    {
                        ItemResults = GetContents(searchpin);
                      
                    }));
            }
            
        }

        /// <summary>
        /// Show result as content on the slide
        /// </summary>
        protected override void ShowResults()
        {
            // ItemResults is null here when the query failed or returned no entries, and it can be
            // an empty list when only empty text entries came back; the event arguments receive it
            // as is.
            OnImageResultDropped(
               new EventArguments.ImageResultDroppedEventArgs(ItemResults, ItemPin));
          
        }

        /// <summary>
        /// Gets the content based on the details specified
        /// </summary>
        /// <param name="itemPin">Seach pin content</param>
        /// <returns></returns>
        IList<FrameworkElement> GetContents(string itemPin)
        {            

            // The list stays null until the first image, video or text entry is seen, so a
            // successful response with no entries yields null rather than an empty list.
            List<FrameworkElement> results = null;

            if (AskEinsFacadeObj != null)
            {
                // Get content response
                NodeQuery nq = new NodeQuery();
                // The pin becomes the query key, while uid and version are the same for every
                // request from this widget.
                nq.keycode = itemPin;
                nq.uid = "EINSNOTE";
                nq.version = "1.0";
                NodeResult response = AskEinsFacadeObj.GetNodeContent(nq);

                // Only a non-null response whose status code equals RetCode.success is mapped; any
                // other response is logged and yields null.
                if (response != null && response.status.code == (int)RetCode.success)
                {
                    EinsResultInfo res = response.result;

                    // image
                    var imagelist = res.getImageResult();

                    if (imagelist != null)
                    {
                        
                        for (int i = 0; i < imagelist.Count; i++)
                        {
                            if (results == null)
                                results = new List<FrameworkElement>();

                            // Each image URL becomes an NRectImage, with 400 as its size argument.
                            FrameworkElement toadd = new NRectImage(imagelist[i].getUrl(), 400, null);
                            results.Add(toadd);
                        }
                    }
                    
                    // video
                    var videolist = res.getVideoResult();
                    if (videolist != null)
                    {
                        
                        for (int i = 0; i < videolist.Count; i++)
                        {
                            
                            if (results == null)
                                results = new List<FrameworkElement>();

                            // Each video URL becomes a player built with 320 by 240 as its size
                            // arguments.
                            FrameworkElement toadd = new YoutubeVideo(
                                videolist[i].getUrl(),320, 240, null);
                            results.Add(toadd);
                        }
                    }


                    //Text
                    var textlist = res.getTextResult();
                    if (textlist != null)
                    {
                       
                        for (int i = 0; i < textlist.Count; i++)
                        {
                            // The list is created before the text is checked, so a response
                            // holding only empty text entries returns an empty list, not null.
                            if (results == null)
                                results = new List<FrameworkElement>();

                            string ss = textlist[i].getText();

                            if (!String.IsNullOrEmpty(ss))
                            {
                                TextBlock text = new TextBlock();
                                text.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                                text.LineHeight = 16;
                                text.Text = ss;
                                text.FontSize = 16;
                                text.FontFamily = Application.Current.FindResource("Poppins") as FontFamily;

                                // Measuring in unbounded space, before wrapping is turned on,
                                // gives the text's natural single-line width.
                                text.Measure(new Size(double.PositiveInfinity,
                                    double.PositiveInfinity));

                                // For example, on a 1920-pixel-wide screen the cap is 1344, so a
                                // text measuring 2000 wide is fixed at 1344 and wraps, while a
                                // 900-wide text keeps its natural width.
                                double maxwidth = StaticHelper.ScreenWidth * 0.7;
                                if (text.DesiredSize.Width > maxwidth)
                                    text.Width = maxwidth;

                                // Wrapping is set after measuring, so the measured width is the
                                // unwrapped one and only capped text actually breaks into lines.
                                text.TextWrapping = TextWrapping.Wrap;

                                results.Add(text);
                            }
                        }
                    }
                    

                }
                else
                {
                    log.Debug("AskEinsDropWidget ShowResults status failed");
                    results = null;

                }
            }
            return results;
            
        }
        #endregion
    }
}
