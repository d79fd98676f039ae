/*
 * Supplies the concrete image search and result display for the drop-target base class. Search
 * runs on the base class's background worker. It queries the GimageSearchClient synchronously,
 * then queues the copying of results into ImageResult onto the dispatcher so the list is filled on
 * the UI thread. ShowResults later hands that same list to a GoogleImagePicker, which is shown
 * through the base class.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using Google.API.Search;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TELVAREN.IntelliSpace.Res;
using System.Windows.Threading;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for GoogleSearchWidget.xaml
    /// </summary>
    public class GoogleSearchWidget : ImageSearchDropTarget
    {


        GimageSearchClient GoogleSearch;
        IList<GoogleImage> ImageResult;

        public GoogleSearchWidget(INCanvas canvas, TransformFrame transframe) : base()
        {
            // Must come first, because it wires the canvas and optional menu transform events that
            // start searches and stores the canvas that picker drops are added to.
            InitializeImageSearch(canvas, transframe);
            this.ThumbImage.Content = new BitmapImage(new Uri(ResHelper.GetImagePath("cloud-pic.png"), UriKind.RelativeOrAbsolute));
            GoogleSearch = new GimageSearchClient("");
            ImageResult = new List<GoogleImage>();

        }



        protected override void Search(string searchword)
        {
            // A blank keyword leaves the previous results in the list untouched.
            if (!string.IsNullOrWhiteSpace(searchword))
            {

                IList<IImageResult> result;
                result = GoogleSearch.Search(searchword, 84);
                ImageResult.Clear();
                // Wrapping each IImageResult in a GoogleImage happens inside this delegate, so the
                // list is only added to from the dispatcher's thread.
                SimpleDelegate d = () =>
                {
                    foreach (IImageResult item in result)
                    {
                        GoogleImage g = new GoogleImage(item);
                        ImageResult.Add(g);
                    }
                };
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, d);
            }
        }
      
        protected override void ShowResults()
        {
            GoogleImagePicker picker = new GoogleImagePicker();
            picker.SetThumbs(ImageResult);
            ShowPicker(picker);
            // Hides the results link once the picker is open; the next completed search shows it
            // again.
            this.ResultText.Visibility = System.Windows.Visibility.Hidden;
        }


        delegate void SimpleDelegate();
    }
}
