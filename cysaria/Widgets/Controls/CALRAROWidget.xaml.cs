/*
 * Turns text dropped on the widget into an image search through MyCloudSearch and reports the
 * thumbnails through the inherited ImageResultDropped event, while also working as a clickable
 * button. IntializCALRAROWidget must be called after construction to hook the inherited drop
 * detection to the canvas and the optional menu. The base class then runs Search on a background
 * worker, and ShowResults turns the buffered cloud results into thumbnails. The two preview mouse
 * handlers share the IsClicked flag, so a single press and release raises the bubbling Click
 * event, but only while ResultText is hidden.
 */
using TELVAREN.QUATELOR.ScratchPad.Components;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.SearchLogic;
using TELVAREN.IntelliSpace.Res;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// Interaction logic for CALRAROWidget.xaml
    /// </summary>
    public class CALRAROWidget : ImageSearchDropTarget, INotDeleteable, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(CALRAROWidget));

        /// <summary>
        /// Used for the subscription made in IntializCALRAROWidget; the base class keeps its own
        /// separate Canvas field.
        /// </summary>
        INCanvas Canvas;

        IList<FrameworkElement> ImageResults;

        /// <summary>
        /// Filled by Search on the worker thread and read by ShowResults; if a search throws, the
        /// previous buffer stays in place.
        /// </summary>
        List<CloudImageInfo> ICloudResultBuffer;

        /// <summary>
        /// Keyword of the last non-blank search, passed along with the thumbnails; it is set even
        /// when the search failed.
        /// </summary>
        string KeywordBuffer;

        /// <summary>
        /// Set by a single-click press and cleared only after Click has been raised on release.
        /// </summary>
        bool IsClicked;

        #region Routed Events

        public static readonly RoutedEvent ClickEvent = System.Windows.EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CALRAROWidget));
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CALRAROWidget.ClickEvent);
            RaiseEvent(newEventArgs);
        }

        private void OnClick()
        {
            RaiseClickEvent();
        }

        #endregion

        #region Widget-level properties
        public bool IsTransformAllowed
        {
            get;
            set;
        }
        #endregion



        public CALRAROWidget()
        {
            InitializeComponent();

            this.PreviewMouseLeftButtonUp += (object sender, MouseButtonEventArgs args) =>
            {
                // A release raises Click only after a press on this control set IsClicked, and
                // only while ResultText is hidden, so a tap while results are on offer does not
                // raise Click.
                if (this.IsClicked && this.ResultText.Visibility == Visibility.Hidden)
                {
                    this.OnClick();
                    IsClicked = false;
                }
            };

            this.PreviewMouseLeftButtonDown += (object sender, MouseButtonEventArgs args) =>
              {
                  // Presses with ClickCount 2 or more are marked handled and do not set IsClicked,
                  // so a double-click raises at most the Click from its first press and release.
                  if (args.ClickCount >= 2)
                  {
                      args.Handled = true;
                      return;
                  }

                  IsClicked = true;
              };

        }


        public void IntializCALRAROWidget(INCanvas canvas, TransformFrame menu)
        {
            // Subscribes the base drop handler first; canvas must not be null, because both this
            // call and the next line dereference it.
            InitializeImageSearch(canvas, menu);

            Canvas = canvas;
            Canvas.ItemTransformCompleted += new TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventHandler(Canvas_ItemTransformed);

            if (menu != null)
            {
                menu.ItemTransformCompleted += new TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventHandler(Canvas_ItemTransformed);
            }

            this.ThumbImage.ContentTemplate = Application.Current.Resources["CALRAROIconTemplate"] as DataTemplate;
        }

        /// <summary>
        /// Declared virtual without override, so it hides the base handler rather than replacing
        /// it: the base handler attached by InitializeImageSearch still does the drop detection,
        /// and this empty one is attached alongside it.
        /// </summary>
        protected virtual void Canvas_ItemTransformed(object sender, TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventArgs args)
        {

        }

        /// <summary>
        /// Runs on the BackgroundWorker thread started by the base class; a blank keyword is
        /// ignored and leaves both buffers unchanged.
        /// </summary>
        protected override void Search(string searchword)
        {
            if (!string.IsNullOrWhiteSpace(searchword))
            {
                try
                {
                    MyCloudSearch search = new MyCloudSearch(searchword);
                    this.ICloudResultBuffer = search.Search();

                }
                catch (Exception ex)
                {
                    // A failure is logged at debug level and reported in a localized message box,
                    // and the old result buffer is kept.
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                    MessageBox.Show(LangSource.Get("CouldNotLoadMedia"), LangSource.Get("CouldNotLoadMediaTitle"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }


                this.KeywordBuffer = searchword;
            }
        }

        

        /// <summary>
        /// Rebuilds the thumbnails from ICloudResultBuffer, raises ImageResultDropped with them and
        /// the keyword, then hides ResultText.
        /// </summary>
        protected override void ShowResults()
        {
            if (ImageResults != null)
            {
                // The previous thumbnail list is emptied before the reference is replaced.
                ImageResults.Clear();
            }

            this.ImageResults = MyCloudSearch.GetKThumbnails(this.ICloudResultBuffer);

            if (ImageResults != null)
            {
                // Nothing is raised when GetKThumbnails returns null, but ResultText is still
                // hidden below.
                this.OnImageResultDropped(new ImageResultDroppedEventArgs(ImageResults, this.KeywordBuffer));
            }

            // Once ResultText is hidden, the constructor's release handler can raise Click again.
            this.ResultText.Visibility = Visibility.Hidden;
        }

        private delegate void SimpleDelegate();
    }
}
