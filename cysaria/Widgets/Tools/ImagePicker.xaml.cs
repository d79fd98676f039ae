/*
 * Hosts a paged thumbnail grid from which images can be dragged off the picker, and a dismiss
 * button that raises Closed and takes the control out of its parent panel. Pressing on an Image
 * remembers the pointer position, brings that image to the foreground and makes it the dragged
 * object. Each mouse move shifts it by the pointer delta, and releasing over ImageGrid ends the
 * drag. If the release point lies outside ImageGrid's screen-centred bounds, OnSelected receives
 * the image's top-left and the image is removed from its panel. The Prev and Next buttons step the
 * pages from both click and touch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.DropLayer;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Tools
{
    /// <summary>
    /// Interaction logic for ImagePicker.xaml
    /// </summary>
    public partial class ImagePicker : UserControl, ICanIgnoreTransform
    {
        #region public Methods

        public bool IsTransformAllowed { get; set; }

        public event DropLayerEventHandler Dropped;

        public event EventHandler Closed;

        /// <summary>
        /// Any state other than Hidden, including Collapsed, reads as visible. The setter uses
        /// Hidden rather than Collapsed, so the panel keeps its layout space while invisible.
        /// </summary>
        public bool IsDownloadBarVisible
        {
            get
            {
                return DownloadPanel.Visibility == Visibility.Hidden ? false : true;
            }
            set
            {
                if (value) DownloadPanel.Visibility = Visibility.Visible;
                else DownloadPanel.Visibility = Visibility.Hidden;
            }
        }

        public ImagePicker()
        {
            InitializeComponent();
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(MainWindow_MouseDown);
            this.MouseMove += new System.Windows.Input.MouseEventHandler(MainWindow_MouseMove);
            this.ImageGrid.MouseUp += new System.Windows.Input.MouseButtonEventHandler(MainWindow_MouseUp);

            DropList = new Dictionary<BitmapSource, Point>();
            this.NextBtn.TouchUp += NextBtn_TouchUp;
            this.PrevBtn.TouchUp += PrevBtn_TouchUp;

            // Paging needs ResultGrid, which exists only after InitializeComponent has run.
            Paging = new ThumbPagingLogic(ResultGrid);
        }

        private void PrevBtn_TouchUp(object sender, TouchEventArgs e)
        {
            // The click handler ignores its arguments, so nulls are passed. Marking the touch
            // handled stops it from routing further.
            PrevBtn_Click(null, null);
            e.Handled = true;

        }

        private void NextBtn_TouchUp(object sender, TouchEventArgs e)
        {
            NextBtn_Click(null, null);
            e.Handled = true;
        }

        /// <summary>
        /// The paging helper owns the thumbnail list and decides which page ResultGrid shows.
        /// </summary>
        public void SetThumbs(IList<FrameworkElement> img)
        {
            Paging.SetThumbs(img);
        }
        #endregion

        #region UI Events

        #region SideMenu

        private void MainWindow_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (MoveObj != null)
            {
                // The drop bounds are a rectangle of ImageGrid's size centred on the StaticHelper
                // screen size. For example, with a 1920x1080 screen and an 800x600 grid, the
                // rectangle starts at (560,240), so a release at X=500 counts as outside.
                Point center = new Point((StaticHelper.ScreenWidth - this.ImageGrid.Width) / 2, (StaticHelper.ScreenHeight - this.ImageGrid.Height) / 2);
                Point release = e.GetPosition(this);
                Point relative = e.GetPosition(MoveObj);

                // check if its outside
                if (release.X < center.X || release.X > center.X + this.ImageGrid.Width || release.Y < center.Y || release.Y > center.Y + this.ImageGrid.Height)
                {
                    // The release position minus the pointer's offset within the image gives the
                    // image's top-left corner in this control's coordinates.
                    OnSelected(new Point(release.X - relative.X, release.Y - relative.Y));

                    // remove image from panel
                    if (MoveObj.Parent != null && MoveObj.Parent is Panel) (MoveObj.Parent as Panel).Children.Remove(MoveObj);
                }

                // The drag ends here whether or not the image left the grid.
                MoveObj = null;
            }
        }

        private void MainWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (MoveObj != null)
            {
                Point CurrentPosition = e.GetPosition(this);
                // The object moves by the distance since the previous event, not to an absolute
                // position, so LastPosition must be updated after every move.
                TransformHelper.Transform(MoveObj, CurrentPosition.X - this.LastPosition.X, CurrentPosition.Y - this.LastPosition.Y);

                this.LastPosition = CurrentPosition;
            }

        }

        private void MainWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only Image elements start a drag; presses on anything else leave MoveObj unchanged.
            if (e.OriginalSource is Image)
            {
                this.LastPosition = e.GetPosition(this);
                MoveObj = e.OriginalSource as Image;

                ZPositionHelper.AdjustZOrder(MoveObj, RelativeZPosition.Foreground);

            }

        }



        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            Paging.ShowNext();
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            Paging.ShowPrevious();
        }


        private void OkBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Subscribers are told before the control is detached, so they still see it in the
            // tree.
            if (Closed != null) Closed(this, EventArgs.Empty);

            if (this.Parent != null && this.Parent is Panel) (this.Parent as Panel).Children.Remove(this);
        }

        #endregion

        #endregion

        #region protected Members
        protected void OnDrop(DropLayerEventArgs args)
        {
            if (Dropped != null) Dropped(this, args);
        }

        /// <summary>
        /// This does nothing here; a derived class overrides it to act on an image dropped outside
        /// the grid.
        /// </summary>
        protected virtual void OnSelected(Point mpos) { }

        protected Point LastPosition;
        /// <summary>
        /// While this is non-null a drag is in progress; mouse-up always clears it.
        /// </summary>
        protected System.Windows.FrameworkElement MoveObj;
        protected IDictionary<BitmapSource, Point> DropList;
        protected ThumbPagingLogic Paging;

        #endregion

    }
}
