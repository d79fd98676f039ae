/*
 * Runs a keyword search against the YouTube GData video feed and shows the hits as clickable
 * thumbnails. Search fetches up to 20 feed entries, then queues work on the widget's dispatcher
 * that turns each entry into a YoutubeThumb in ImageResult. ShowResults later passes that shared
 * list to a YoutubePicker.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using Google.GData.Client;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    public class YoutubeSearchWidget : ImageSearchDropTarget
    {
        /// <summary>
        /// Holds the thumbnails from the latest search. Search clears it and the dispatched
        /// delegate refills it.
        /// </summary>
        IList<FrameworkElement> ImageResult;

        public YoutubeSearchWidget(INCanvas canvas, TransformFrame transframe)
        {
            InitializeImageSearch(canvas, transframe);

            // Loads the button icon as a pack URI resource from the running assembly.
            ThumbImage.Content = new BitmapImage(new Uri(@"pack://application:,,,/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/Images/cloud-video.png", UriKind.RelativeOrAbsolute));
            ImageResult = new List<FrameworkElement>();
        }

        protected override void Search(string searchword)
        {
            if (!string.IsNullOrWhiteSpace(searchword))
            { 
                string keyword = HttpUtility.UrlEncode(searchword);
                string link = "http://gdata.youtube.com/feeds/videos?category=Education&q=" + keyword;
                FeedQuery query = new FeedQuery("");
                Service service = new Service("youtube");

                query.Uri = new Uri(link);
                query.StartIndex = 0;
                query.NumberToRetrieve = 20;
                // The query runs synchronously on the calling thread. Only the thumbnail building
                // is deferred.
                AtomFeed resultFeed = service.Query(query);

                Regex reg = new Regex("<img[^>]+>");
                ImageResult.Clear();

                SimpleDelegate del = delegate()
                {
                    foreach (AtomEntry entry in resultFeed.Entries)
                    {
                        string url = "";

                        // When several img tags match, the last one that yields a URL overwrites
                        // the earlier ones.
                        foreach (Match m in reg.Matches(entry.Content.Content))
                        {
                            int start = m.ToString().IndexOf("src=");
                            int end = m.ToString().IndexOf(".jpg");
                            // Skips tags that lack "src=" or ".jpg".
                            if (start > 0 && end > 0 && end - start > 0)
                            {
                                // Skips the five characters of src=" and ends just after .jpg. For
                                // example, <img src="a.jpg"> gives start 5 and end 11, so
                                // Substring(10, 5) returns a.jpg.
                                url = m.ToString().Substring(start + 5, end - start - 1);
                            }
                        }

                        if (!String.IsNullOrEmpty(url))
                        {
                            YoutubeThumb img = new YoutubeThumb();
                            img.ThumbImg.Source = new BitmapImage(new Uri(url));
                            img.TitleText.Text = entry.Title.Text;
                            img.Url = entry.AlternateUri.Content;
                            ImageResult.Add(img);
                        }
                    }
                };

                // ImageResult fills only when the dispatcher runs this delegate, not before Search
                // returns.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, del);
            }
        }

        private delegate void SimpleDelegate();


        protected override void ShowResults()
        {
            YoutubePicker picker = new YoutubePicker();
            picker.SetThumbs(ImageResult);
            ShowPicker(picker);
            // Hides the result text once the picker is shown.
            ResultText.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
