/*
 * Turns a drag that ends over this control into a keyword search. Transform-completed events from
 * the canvas and an optional menu all arrive at Canvas_ItemTransformed. That handler decides
 * whether the drop landed on the control and reduces menus and groups to a single element. If that
 * element is a TextBlock with text, it passes the trimmed text to a BackgroundWorker that calls
 * the subclass's Search. Once the worker completes, a results link appears, and clicking it calls
 * ShowResults. The picker that opens drops its chosen elements onto the stored canvas.
 */
using TELVAREN.QUATELOR.ScratchPad.Widgets.Controls.EventArguments;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using log4net;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Menu;
using TELVAREN.QUATELOR.ScratchPad.Widgets.Tools;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{

    /// <summary>
    /// Interaction logic for ImageSearchDropTarget.xaml
    /// </summary>
    public abstract partial class ImageSearchDropTarget : UserControl
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(ImageSearchDropTarget));

        /// <summary>
        /// Set by InitializeImageSearch; ShowPicker's drop handler adds elements to it, so that
        /// call is needed before a picker is shown.
        /// </summary>
        INCanvas Canvas;

        #region Ctors

        public ImageSearchDropTarget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The canvas and the menu route their events to the same handler, so a drag finished on
        /// either can start a search; each call adds another subscription.
        /// </summary>
        public void InitializeImageSearch(INCanvas canvas, TransformFrame menu)
        {
            Canvas = canvas;
            Canvas.ItemTransformCompleted += new TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventHandler(Canvas_ItemTransformed);

            if (menu != null)
            {
                menu.ItemTransformCompleted += new TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventHandler(Canvas_ItemTransformed);
            }
        }

        #endregion

        public event ImageResultDroppedEventHandler ImageResultDropped;

        protected abstract void Search(string searchword);

        protected abstract void ShowResults();

        public event ImageSearchStartedEventHandler ImageSearchStarted;

        public event ItemExportEventHandler ItemExport;


        public string NewSearchKeyword
        {
            get;
            set;
        }

        public bool IsBusy
        {
            get;
            set;
        }

        /// <summary>
        /// Called from composite widget to start the search routine.
        /// </summary>
        protected virtual void Canvas_ItemTransformed(object sender, TELVAREN.QUATELOR.ScratchPad.Composition.EventArguments.ItemTransformedEventArgs args)
        {
            // Skips events without an item and drags of this control itself.
            if (args.TransformedItem != null && args.TransformedItem != this)
            {
                if (args.TransformedItem is AbstractMenu)
                {
                    // A menu stands in for its selected item, so every later check applies to that
                    // item.
                    args.TransformedItem = (args.TransformedItem as AbstractMenu).SelectedItem;
                }


                bool inside = false;

                // A mouse, stylus or touch over the control counts as inside without any geometry
                // test.
                if (IsMouseOver || IsStylusOver || this.TouchesOver.Count() > 0)
                {
                    inside = true;
                    // itsa element bro!
                }
                else
                {

                    // Otherwise, the control's top-left corner is estimated by applying its render
                    // transform to the origin and then shifting the result by its alignment to the
                    // screen edges.
                    Transform trans = this.RenderTransform;
                    Point p = new Point();
                    p = trans.Transform(p);

                    // For example, with a 1920x1080 screen, a 200x100 control, no translation and
                    // right-bottom alignment, p becomes (1720, 980). With left-top alignment, the
                    // transformed origin is kept as it is.
                    if (this.HorizontalAlignment == HorizontalAlignment.Right && this.VerticalAlignment == VerticalAlignment.Bottom)
                    {
                        p = new Point(p.X + StaticHelper.ScreenWidth - this.ActualWidth, p.Y + StaticHelper.ScreenHeight - this.ActualHeight);
                    }
                    else if (this.HorizontalAlignment == HorizontalAlignment.Left && this.VerticalAlignment == VerticalAlignment.Bottom)
                    {
                        p = new Point(p.X, p.Y + StaticHelper.ScreenHeight - this.ActualHeight);
                    }
                    else if (this.HorizontalAlignment == HorizontalAlignment.Right && this.VerticalAlignment == VerticalAlignment.Top)
                    {
                        p = new Point(p.X + StaticHelper.ScreenWidth - this.ActualWidth, p.Y);
                    }

                    // An inclusive bounds test of the pointer against the control's actual size
                    // from p. A hit counts only while the item is still a child of a Panel.
                    if (args.PointerPos.X >= p.X && args.PointerPos.X <= (p.X + this.ActualWidth))
                    {
                        if (args.PointerPos.Y >= p.Y && args.PointerPos.Y <= (p.Y + this.ActualHeight))
                        {
                            if (args.TransformedItem.Parent != null && args.TransformedItem.Parent is Panel)
                            {
                                inside = true;
                            }
                        }
                    }
                }

                if (inside)
                {
                    // A group holding exactly one child is treated as that child.
                    if (args.TransformedItem is GroupCanvas && (args.TransformedItem as GroupCanvas).Children.Count == 1)
                    {
                        args.TransformedItem = (args.TransformedItem as GroupCanvas).Children[0] as FrameworkElement;
                    }

                    // Larger groups raise ItemExport with the drag translation. They are then
                    // reduced to the first element from GetAllTreeChildren, so text inside the
                    // group can still start a search.
                    if (args.TransformedItem is GroupCanvas)
                    {
                        // Fire off export request for overlapping items.
                        if (ItemExport != null)
                        {
                            if (args.Delta != null)
                            {
                                ItemExport(args.TransformedItem, new ItemExportEventArgs(args.Delta.Translation));
                            }
                            else
                            {
                                log.Debug("Item Export Failed. Translation delta is null.");
                            }
                        }


                        System.Collections.Generic.IList<FrameworkElement> list = GroupCanvas.GetAllTreeChildren(args.TransformedItem as GroupCanvas);

                        if (list.Count > 0)
                        {
                            args.TransformedItem = list[0];
                        }
                    }

                    // Only a TextBlock with non-blank trimmed text starts a search, and only when
                    // ImageSearchStarted has a subscriber; the trimmed text becomes the keyword.
                    if (args.TransformedItem is TextBlock)
                    {
                        TextBlock text = args.TransformedItem as TextBlock;

                        if (!string.IsNullOrWhiteSpace(text.Text.Trim()) && ImageSearchStarted != null)
                        {
                            ImageSearchStarted(this, new ImageSearchStartedEventArgs(text));
                            LoadingText.Visibility = System.Windows.Visibility.Visible;
                            StartSearch(text.Text.Trim());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Each call starts its own BackgroundWorker with the keyword as its argument. The worker
        /// is created on the UI thread, so RunWorkerCompleted runs back on that thread and can
        /// change the text elements.
        /// </summary>
        private void StartSearch(string searchtext)
        {
            this.NewSearchKeyword = searchtext;
            this.IsBusy = true;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync(searchtext);
        }

        /// <summary>
        /// This also runs if Search threw, because BackgroundWorker captures the exception in the
        /// event args instead of raising it. In every case, the loading text gives way to the
        /// results link.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LoadingText.Visibility = System.Windows.Visibility.Hidden;
            ResultText.Visibility = Visibility.Visible;
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so a Search override must not touch UI elements
            // directly.
            Search(e.Argument.ToString());
        }

        /// <summary>
        /// Opens the subclass's picker for the results of the last search.
        /// </summary>
        private void ResultText_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ShowResults();
        }

        /// <summary>
        /// Lets subclasses raise ImageResultDropped; it does nothing when no handler is attached.
        /// </summary>
        protected void OnImageResultDropped(ImageResultDroppedEventArgs args)
        {
            if (ImageResultDropped != null)
            {
                ImageResultDropped(this, args);
            }
        }

        /// <summary>
        /// Shows a picker of the results over the window; what is dropped from it goes onto the canvas.
        /// </summary>
        protected void ShowPicker(ImagePicker picker)
        {
            // Each dropped element is moved to its drop position and then added to the canvas. The
            // picker itself is added to the window's root content, so that content must be a
            // Panel.
            picker.Dropped += (s, args) =>
            {
                TransformHelper.Transform(args.DroppedElement, args.DropPosition.X, args.DropPosition.Y);
                Canvas.Add(args.DroppedElement);
            };
            (Window.GetWindow(this).Content as Panel).Children.Add(picker);
        }

    }
}
