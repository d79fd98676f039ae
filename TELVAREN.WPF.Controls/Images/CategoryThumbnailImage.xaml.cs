/*
 * Builds a category tile that stacks thumbnail images as bordered, randomly tilted cards in
 * MainGrid, each fading and shrinking into place as it is added, and wires an item menu for
 * renaming and related actions. Thumbnails come from callers through AddThumb or from
 * AddRandomImages, which samples files from OriginalDir. LazyThumb is an Image that loads its
 * picture on a BackgroundWorker and hands the frozen bitmap to the UI thread through its owner's
 * Dispatcher. The tile starts those loads in StartLoading and cancels them when it is taken out of
 * a UniformGrid.
 */
using TELVAREN.QUATELOR.ScratchPad.Helpers;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Dialogs;
using TELVAREN.WPF.Controls.Dialogs.Menu;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TELVAREN.WPF.Controls.Images
{
    /// <summary>
    /// Interaction logic for CategoryThumbnailImage.xaml
    /// </summary>
    public partial class CategoryThumbnailImage : UserControl, ISelectionTarget, INotDeleteable, IThumbHasItemMenu, ILazyLoader
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(CategoryThumbnailImage));

        #region ISelectionTarget

        /// <summary>
        /// Backing flag for MenuEnabled; it only records the last value set and does not itself
        /// show or hide anything.
        /// </summary>
        private bool _MenuEnabled = false;
        public bool MenuEnabled
        {
            get { return _MenuEnabled; }
            // Setting true calls ShowMenu before the flag is stored, and it does so even when the
            // flag is already true. Setting false does not call HideMenu, so a visible menu stays
            // visible.
            set
            {
                if (value) ShowMenu();
                _MenuEnabled = value;
            }
        }
        /// <summary>
        /// Shared by every AddThumb call to pick each card's offset and tilt.
        /// </summary>
        private Random Rnd;
        public string OriginalDir;
        #endregion ISelectionTarget

        /// <summary>
        /// Holds every image that AddThumb accepted, in the order it was added, so StartLoading and
        /// OnVisualParentChanged can reach any LazyThumb among them.
        /// </summary>
        IList<Image> Thumbs = new List<Image>();

        public Grid BG { get { return BackGrid; } }
        /// <summary>
        /// Counts MainGrid's children, and each accepted AddThumb adds one wrapper Grid there.
        /// </summary>
        public int Count { get { return MainGrid.Children.Count; } }
        public string Title { set { TitleBlock.Text = value; } }

        private Window _RootWindow;
        public Window RootWindow
        {
            get { return _RootWindow; }
            // InitMenu runs in the constructor before any window can be assigned, so this setter
            // is what later gives the menu its window.
            set
            {
                _RootWindow = value;
                ItemMenu.RootWindow = value;
            }
        }

        /// <summary>
        /// Set to true while a name dialog from the menu is open and back to false when that dialog
        /// raises Closed.
        /// </summary>
        public bool ItemBlocked
        {
            get; set;
        }

        private bool isTransformEnabled;

        /// <summary>
        /// The menu is set up first using the directory path, and a new Random is created for the
        /// card transforms. Passing false for _isTransformEnabled stacks the cards straight with no
        /// offset or tilt.
        /// </summary>
        public CategoryThumbnailImage(string originalDir, bool _isTransformEnabled = true)
        {
            InitializeComponent();

            InitMenu(originalDir);
            this.OriginalDir = originalDir;
            this.isTransformEnabled = _isTransformEnabled;
            Rnd = new Random();
        }

        public void AddThumb(System.Windows.Media.Imaging.BitmapSource img)
        {
            AddThumb(new System.Windows.Controls.Image() { Source = img });
        }

        public void AddThumb(System.Windows.Controls.Image src)
        {
           // The default card is 90 by 67, about a 4:3 ratio.
           AddThumb(src, 90, 67);
        }

        public void AddThumb(System.Windows.Controls.Image img, double width, double height)
        {
            // An image that already has a parent is ignored and is not added to Thumbs, because a
            // WPF element can belong to only one logical parent.
            if (img.Parent != null)
                return;
            Thumbs.Add(img);

            img.Height = height;
            img.Width = width;
            img.Stretch = Stretch.Uniform;

            var border = new Border();
            border.Child = img;
            border.BorderBrush = Brushes.Gray;
            border.BorderThickness = new Thickness(2);
            border.Background = Brushes.White;

            border.Width = width;
            border.Height = height;

            // The group stays empty when transforms are disabled. When they are enabled it applies
            // a translate and then a rotate around the card's centre.
            var rotateTransform = new TransformGroup();

            if (isTransformEnabled)
            {
                var translateTransform = new TranslateTransform();
                // Random.Next excludes its upper bound, so each offset is a whole number from -7
                // to 6 and the angle below is from -30 to 29 degrees.
                translateTransform.X = Rnd.Next(-7, 7);
                translateTransform.Y = Rnd.Next(-7, 7);
                rotateTransform.Children.Add(translateTransform);

                var rt = new RotateTransform();
                rt.Angle = Rnd.Next(-30, 30);
                rotateTransform.Children.Add(rt);
            }

            border.RenderTransformOrigin = new Point(0.5, 0.5);
            border.RenderTransform = rotateTransform;

            // Each card is wrapped in its own Grid so that BuildStory can replace the Grid's
            // RenderTransform with a scale without discarding the border's tilt.
            var grid = new Grid();
            grid.Children.Add(border);

            MainGrid.Children.Add(grid);

            BuildStory(grid);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Runs only when the old parent was a UniformGrid. Any LazyThumb still loading is then
            // told to stop. The order of the checks is needed because OnVisualParentChanged
            // receives only the old parent.
            if (oldParent is UniformGrid)
            {
                foreach (var item in Thumbs)
                {
                    if (item != null)
                        if (item is LazyThumb)
                            ((item as LazyThumb)).CancelLoading();
                }
            }
        }

        /// <summary>
        /// Starts each LazyThumb in turn on the calling thread, pausing 20 ms before each one. With
        /// 10 lazy thumbs the caller is blocked for about 200 ms.
        /// </summary>
        public void StartLoading()
        {
            foreach (var item in Thumbs)
            {
                if (item != null)
                    if (item is LazyThumb)
                    {
                        System.Threading.Thread.Sleep(20);
                        ((item as LazyThumb)).StartLoading();
                    }
            }
        }

        /// <summary>
        /// Plays a pop-in on the given element. Scale runs from 1.5 down to 1 over 240 ms, and
        /// opacity runs from 0 to 1 over 290 ms, both with exponential easing.
        /// </summary>
        private void BuildStory(FrameworkElement e)
        {
            //Scale Animation
            var scaleX = new DoubleAnimation(1.5, 1, new Duration(TimeSpan.FromMilliseconds(240)));
            scaleX.EasingFunction = new ExponentialEase();

            var scaleY = new DoubleAnimation(1.5, 1, new Duration(TimeSpan.FromMilliseconds(240)));
            scaleY.EasingFunction = new ExponentialEase();

            //Opacity Animation
            var opacity = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(290)));
            opacity.EasingFunction = new ExponentialEase();

            var scaleTransform = new ScaleTransform();
            scaleTransform.CenterX = 0.5;
            scaleTransform.CenterY = 0.5;
            // This overwrites any RenderTransform the element already had, so the animation paths
            // below always find a ScaleTransform to animate.
            e.RenderTransform = scaleTransform;

            var s = new Storyboard();
            s.Children.Add(scaleX);
            s.Children.Add(scaleY);
            s.Children.Add(opacity);

            //scale
            Storyboard.SetTarget(scaleX, e);
            Storyboard.SetTargetProperty(scaleX, new PropertyPath("RenderTransform.(ScaleTransform.ScaleX)"));

            Storyboard.SetTarget(scaleY, e);
            Storyboard.SetTargetProperty(scaleY, new PropertyPath("RenderTransform.(ScaleTransform.ScaleY)"));

            //opacity
            Storyboard.SetTarget(opacity, e);
            Storyboard.SetTargetProperty(opacity, new PropertyPath(UserControl.OpacityProperty));

            s.Begin(e);
        }

        /// <summary>
        /// Picks count files at random from OriginalDir, with repeats allowed, and adds each one as
        /// a size by size*0.75 card. The method returns without adding anything if the directory is
        /// missing or holds no images.
        /// </summary>
        public void AddRandomImages(int count, double size)
        {
            if (!System.IO.Directory.Exists(this.OriginalDir)) return;
            var items = Helpers.ResLibHelper.GetImagesByPath(OriginalDir);

            Random _rnd = new Random();
            if (items.Length == 0) return;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    var item = items[_rnd.Next(0, items.Length)];
                    // SVG files are rendered to a bitmap through their XAML string at a width of
                    // size. All other files are loaded as bitmaps.
                    if (TELVAREN.WPF.Controls.IO.FileImporter.GetFileTypeByPath(item) == FileTypes.SVG)
                    {
                        var xamlCode = IO.FileImporter.ImportAsImageStringFile(item);
                        var img = new System.Windows.Controls.Image { Source = NImageHelper.GetBitmapImageFromString(xamlCode, (int)size) };
                        AddThumb(img, size, size * 0.75);
                    }
                    else
                    {
                        var bmp = new System.Windows.Media.Imaging.BitmapImage();
                        // A decoded source is set only when i > count - 5. With count 10 that is i
                        // = 6 to 9, the last four cards; earlier cards get an uninitialised
                        // BitmapImage.
                        if (i > count - 5)
                        {
                            bmp.BeginInit();
                            bmp.UriSource = new Uri(item);
                            bmp.DecodePixelWidth = (int)size;
                            bmp.EndInit();
                        }
                        var img = new System.Windows.Controls.Image { Source = bmp };
                        AddThumb(img, size, size * 0.75);
                    }
                }
                catch(Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                    // A failed pick raises count by one so that another attempt is made. Once
                    // count reaches 30 a failure ends the loop instead.
                    if (count >= 30)
                        break;
                    count++;
                }
            }
        }

        /// <summary>
        /// Builds a new list by repeatedly moving a random element out of inputList. As a result
        /// the caller's list is left empty.
        /// </summary>
        private List<E> ShuffleList<E>(List<E> inputList)
        {
            List<E> randomList = new List<E>();

            Random r = new Random();
            int randomIndex = 0;
            while (inputList.Count > 0)
            {
                randomIndex = r.Next(0, inputList.Count); //Choose a random object in the list
                randomList.Add(inputList[randomIndex]); //add it to the new, random list
                inputList.RemoveAt(randomIndex);
            }

            return randomList; //return the new random list
        }

        #region Item Menu

        /// <summary>
        /// Makes the menu visible, adjusts this tile's z-order through ZPositionHelper, and fills
        /// the menu's move-to list from the custom library folder.
        /// </summary>
        public void ShowMenu()
        {
            ItemMenu.Visibility = System.Windows.Visibility.Visible;
            ZPositionHelper.AdjustZOrder(this);
            ItemMenu.InitMoveToList(ResLibHelper.CustomLibFolder);
        }

        public void HideMenu()
        {
            ItemMenu.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The tile registers itself as the menu's selected item and subscribes to its dialog and
        /// rename events. The null check covers the case where the XAML supplied no ItemMenu.
        /// </summary>
        private void InitMenu(string src)
        {
            if (ItemMenu != null)
            {
                if (RootWindow != null)
                    this.ItemMenu.RootWindow = RootWindow;
                ItemMenu.FilePath = src;
                ItemMenu.SelectedItem = this;
                ItemMenu.InputNameDialogDropped += new EventHandler(ItemMenu_InputNameDialogDropped);
                ItemMenu.Renamed += ItemMenu_Renamed;
            }
        }

        /// <summary>
        /// The sender's ToString() is taken as the new name. OriginalDir is rebuilt from its parent
        /// path, that name and its old extension, joined with '/', and the title is updated to
        /// match.
        /// </summary>
        private void ItemMenu_Renamed(object sender, EventArgs e)
        {
            string originalFileName = sender.ToString();
            var directoryName = Path.GetDirectoryName(OriginalDir);
            var extension = Path.GetExtension(OriginalDir);
            OriginalDir = directoryName + '/' + originalFileName + extension;
            TitleBlock.Text = originalFileName;
        }

        private void ItemMenu_InputNameDialogDropped(object sender, EventArgs e)
        {
            // The dialog is hosted inside this tile's RootGrid, and the tile is raised to the
            // front so the dialog is not hidden by other tiles.
            var dialog = sender as FrameworkElement;
            ZPositionHelper.AdjustZOrder(this, RelativeZPosition.Front); //Bring Controller on top
            RootGrid.Children.Add(dialog);

            (dialog as IEmptyDialog).Closed += Dialog_Closed;

            ItemBlocked = true;
        }

        private void Dialog_Closed(object sender, EventArgs e)
        {
            ItemBlocked = false;
        }
        #endregion

    }

    /// <summary>
    /// An Image that starts with an empty BitmapImage and fills in its real picture on a background
    /// thread. Owner supplies the Dispatcher used to switch back to the UI thread.
    /// </summary>
    public class LazyThumb : System.Windows.Controls.Image
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LazyThumb));

        public FrameworkElement Owner { get; set; }
        public string Link { get; set; }
        public ImageType Type { get; set; }

        System.ComponentModel.BackgroundWorker ThumbLoader;
        bool Cancelled = false;
        public LazyThumb(FrameworkElement owner, string path) : this(owner, path, false) { }

        /// <summary>
        /// Type affects only which placeholder is shown when Link has no usable path. Setting
        /// autoloading to true starts the load immediately.
        /// </summary>
        public LazyThumb(FrameworkElement owner, string path, bool autoloading, ImageType type = ImageType.CloudImage )
        {
            Owner = owner;
            Link = path;
            Type = type;
            // These ServicePointManager settings are static, so building any LazyThumb changes
            // them for every web request in the process.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            Source = new System.Windows.Media.Imaging.BitmapImage();

            if (autoloading)
                StartLoading();
        }

        /// <summary>
        /// The worker is created and started only once. Later calls do nothing, even after
        /// CancelLoading has been called.
        /// </summary>
        public void StartLoading()
        {
            if (ThumbLoader == null)
            {
                ThumbLoader = new System.ComponentModel.BackgroundWorker();
                ThumbLoader.WorkerSupportsCancellation = true;
                ThumbLoader.DoWork += ThumbLoader_DoWork;
                ThumbLoader.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Sets a flag that Load checks only at its start, so a load that is already running still
        /// finishes and assigns its image.
        /// </summary>
        public void CancelLoading()
        {
            if (ThumbLoader != null)
                ThumbLoader.CancelAsync();
            Cancelled = true;
        }

        private void ThumbLoader_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Load();
        }

        /// <summary>
        /// Runs on the worker thread. Every bitmap built here is frozen so it can be used from the
        /// UI thread, and all exceptions are caught and logged so a bad file never stops the
        /// worker.
        /// </summary>
        void Load()
        {
            if (Cancelled) return;
            try
            {
                BitmapImage src = null;
                // An empty Link, or one with no file extension, gets a packaged placeholder.
                // CloudImage and LocalImage types get the photo placeholder and every other type
                // gets the video placeholder.
                if (String.IsNullOrEmpty(Link) || !System.IO.Path.HasExtension((Link)))
                {
                    src = new BitmapImage();
                    src.BeginInit();
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    if (Type == ImageType.CloudImage || Type == ImageType.LocalImage)
                    {
                        src.UriSource = new Uri("pack://application:,,," + TELVAREN.IntelliSpace.Res.ResHelper.GetImagePath("ImagePlaceHolder.jpg"), UriKind.RelativeOrAbsolute);
                    }
                    else
                    {
                        src.UriSource = new Uri("pack://application:,,," + TELVAREN.IntelliSpace.Res.ResHelper.GetImagePath("VideoPlaceHolder.png"), UriKind.RelativeOrAbsolute);
                    }
                    src.EndInit();
                    src.Freeze();
                }
                else
                {
                    var type = TELVAREN.WPF.Controls.IO.FileImporter.GetFileTypeByPath(Link);
                    if (type == FileTypes.SVG)
                    {
                        var imgGrp = IO.FileImporter.ImportAsImageStringFile(Link);
                        // SVG thumbnails are rendered 60 pixels wide.
                        src = NImageHelper.GetBitmapImageFromString(imgGrp, 60);
                    }
                    else if (type == FileTypes.XAML || type == FileTypes.Photobooth || type == FileTypes.Template)
                    {
                        // XAML, Photobooth and Template files become WPF elements, so they are
                        // imported and rendered on the UI thread. Source is set directly in this
                        // branch, src stays null, and this branch skips the fade-in.
                        Owner.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                var el = TELVAREN.WPF.Controls.IO.FileImporter.ImportXAML(Link);
                                if (el != null)
                                    this.Source = TELVAREN.WPF.Controls.IO.UIConverter.BitmapSourceToImage(TELVAREN.WPF.Controls.IO.UIConverter.ConvertToBitmapSource(el));
                            }
                            catch (Exception ex)
                            {
                                log.Debug(ex.Message);
                                log.Debug(ex.StackTrace);
                            }
                        }));
                    }
                    else
                    {
                        Uri uri = new Uri(Link);
                        src = new BitmapImage();
                        src.BeginInit();
                        // A URI with no host, such as a local file path, is loaded directly.
                        // Anything with a host is downloaded into memory first.
                        if (string.IsNullOrEmpty(uri.Host))
                        {
                            src.UriSource = uri;
                        }
                        else
                        {
                            src.StreamSource = DownloadImage(uri);
                        }
                        src.CacheOption = BitmapCacheOption.OnLoad;
                        // Decoding at a width of 100 pixels keeps each thumbnail's memory small.
                        // The height scales to keep the aspect ratio.
                        src.DecodePixelWidth = 100;
                        src.EndInit();
                        src.Freeze();
                    }
                }
                if (src != null)
                    Owner.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            this.Source = src;
                            AnimationHelper.AppearSmoothly(this);
                        }
                        catch (Exception _e)
                        {
                            log.Debug(_e.Message);
                            log.Debug(_e.StackTrace);
                        }
                    }));
            }
            catch (Exception e)
            { log.Debug(e.Message); log.Debug(e.StackTrace); }
        }

        /// <summary>
        /// Fetches the whole response into a MemoryStream so the bytes stay usable after the
        /// response is disposed. It returns null after writing any error to the console.
        /// </summary>
        public static Stream DownloadImage(Uri uri)
        {
            try
            {
                using (System.Net.WebResponse response = System.Net.WebRequest.Create(uri).GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        byte[] data = ReadCompleteStream(responseStream);
                        return new MemoryStream(data);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Copies the rest of input into a byte array. The input is neither rewound nor closed
        /// here.
        /// </summary>
        public static Byte[] ReadCompleteStream(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
