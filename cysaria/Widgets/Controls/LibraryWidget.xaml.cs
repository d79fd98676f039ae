/*
 * Searches local images for text dropped on the widget and, once ResultText_MouseUp calls
 * ShowResults, sends the resulting elements and the keyword out through ImageResultDropped. The
 * thumbnail image comes from a path given to the constructor.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.SearchLogic;
using TELVAREN.IntelliSpace.Res;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for LibraryWidget.xaml
    /// </summary>
    public class LibraryWidget : ImageSearchDropTarget, INotDeleteable
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(LibraryWidget));


        IList<FrameworkElement> ImageResults;

        string KeywordBuffer;

        public LibraryWidget(INCanvas canvas, TELVAREN.QUATELOR.ScratchPad.Widgets.Menu.TransformFrame transframe, string thumbpath) : base()
        {
            InitializeImageSearch(canvas, transframe);
            // thumbpath may be relative or absolute.
            ThumbImage.Content = new BitmapImage(new Uri(thumbpath, UriKind.RelativeOrAbsolute));
        }



        /// <summary>
        /// Called on the worker thread; Dispatcher.Invoke blocks it until LocalImageSearch.Search
        /// has run on the UI thread, so the worker completes only after ImageResults is set.
        /// </summary>
        protected override void Search(string searchword)
        {
            if (!string.IsNullOrWhiteSpace(searchword))
            {
                // The keyword is stored first so that ShowResults pairs it with these results.
                this.KeywordBuffer = searchword;

                this.Dispatcher.Invoke(new Action(() =>
                    {
                        ImageResults = LocalImageSearch.Search(searchword);
                    }
                ));
            }
        }

        protected override void ShowResults()
        {
            // A null result raises nothing, but ResultText is still hidden.
            if (ImageResults != null)
            {
                this.OnImageResultDropped(new ImageResultDroppedEventArgs(ImageResults, this.KeywordBuffer));
            }

            this.ResultText.Visibility = Visibility.Hidden;
        }
        private delegate void SimpleDelegate();



    }
}
