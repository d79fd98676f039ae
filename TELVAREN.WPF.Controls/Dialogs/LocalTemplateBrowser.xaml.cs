/*
 * Browses folders starting at ResLibHelper.TemplatePath: a folder with subfolders shows one
 * CategoryThumbnailImage per subfolder with preview images, and a folder without subfolders shows
 * its images. Loading is a chain on two BackgroundWorkers: LoadCategoriesAsync or LoadImagesAsync
 * fills a helper object, LoadNextCategory or LoadNextImage adds a placeholder and starts a worker,
 * and each completion handler fills that placeholder and restarts the worker until the range ends,
 * then calls MainGrid.StartLoading. A folder picked while a worker runs waits in NextSelection,
 * which both completion handlers check first to reroute the chain. Paging fetches further blocks
 * of nine items as NextCounter grows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TELVAREN.WPF.Controls.Buttons;
using ZetaLongPaths;
using TELVAREN.Utils.IO;
using System.Windows.Threading;
using TELVAREN.IntelliSpace.Res;
using System.IO;
using log4net;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Composition;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.Utils;
using System.Collections;
using TELVAREN.WPF.Controls.DropLayer;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for LocalTemplateBrowser.xaml
    /// </summary>
    public partial class LocalTemplateBrowser : UserControl, ICanIgnoreTransform
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(LocalTemplateBrowser));

        public bool IsTransformAllowed { get; set; }

       

        /// <summary>
        /// Write-only: passes the value straight to MainGrid.IsDropping; the constructor starts it
        /// at false.
        /// </summary>
        public bool IsDropping
        {
            set
            {
                this.MainGrid.IsDropping = value;
            }
        }

        /// <summary>
        /// Async worker for multi thread Image loader that provide the Category take action
        /// </summary>
        private System.ComponentModel.BackgroundWorker CategoryAsyncWorker;

        /// <summary>
        /// Async worker for multi thread Image loader that provide the Next Image take action
        /// </summary>
        private System.ComponentModel.BackgroundWorker ImageAsyncWorker;

        /// <summary>
        /// Folder requested while a load was running. When it is non-empty, both completion
        /// handlers stop their chain, clear it and call LoadCategoriesAsync on it instead; Select
        /// and LoadCategoriesAsync set it when a worker is busy.
        /// </summary>
        private string NextSelection;

        /// <summary>
        /// Url of current requested category
        /// </summary>
        private string CurrentCategory;

        /// <summary>
        /// Url of current display image dir
        /// </summary>
        private string CurrentImageFolder;

        /// <summary>
        /// Navigation counter we use this to refetch next values from Category/Images if you reach the maximum value inside the Wrap.
        /// The counter is either incremented nor decremented by next and previous commands inside the UI
        /// </summary>
        private int NextCounter;

        /// <summary>
        /// Maximum value for Navigation. If $MaxValue &lt; $NextCounter requests a new fetch.
        /// </summary>
        private int MaxNext;

        /// <summary>
        /// Used to close dialog
        /// </summary>
        private IEmptyDialog Dialog;

        /// <summary>
        /// Set by the first release in Select and cleared when a second nearby release opens the
        /// item; there is no time limit between the two releases.
        /// </summary>
        private bool clickedOnce;

        /// <summary>
        /// Position of the last release, relative to this control, compared with the next release
        /// to decide whether the two count as one double release.
        /// </summary>
        private Point lastMousePosition;

        /// <summary>
        /// Creates and initializes a new instance of LocalTemplateBrowser
        /// </summary>
        /// <param name="dialog">Parent dialog for closing operations and styling</param>
        /// <param name="root">Root window for parenting dialogs</param>
        public LocalTemplateBrowser(IEmptyDialog dialog, Window root)
        {
            InitializeComponent();
            this.MainGrid.RootWindow = root;
            //storing current dialog for close operations.
            this.Dialog = dialog;

            // Category previews and image thumbnails each run on their own worker; both accept
            // CancelAsync, which Select and LoadCategoriesAsync call when a new folder is picked
            // mid-load.
            CategoryAsyncWorker = new System.ComponentModel.BackgroundWorker();
            CategoryAsyncWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(CategoryAsyncWorker_DoWork);
            CategoryAsyncWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(CategoryAsyncWorker_RunWorkerCompleted);
            CategoryAsyncWorker.WorkerSupportsCancellation = true;

            ImageAsyncWorker = new System.ComponentModel.BackgroundWorker();
            ImageAsyncWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(ImageAsyncWorker_DoWork);
            ImageAsyncWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(ImageAsyncWorker_RunWorkerCompleted);
            ImageAsyncWorker.WorkerSupportsCancellation = true;
            IsTransformAllowed = false;
            // Starts the first load at the template root over the full range (start 0, end -1)
            // before the MainGrid handlers below are attached.
            LoadCategoriesAsync(TELVAREN.WPF.Controls.Helpers.ResLibHelper.TemplatePath, 0, -1, false);

            //Sync actions with buttons
            this.MainGrid.Closed += MainGrid_Closed;
            this.MainGrid.IsDropping = false;
            this.MainGrid.Dropped += MainGrid_Dropped;

            //Register Navigation events.
            this.MainGrid.Next += MainGrid_Next;
            this.MainGrid.Previous += MainGrid_Previous;
            this.MainGrid.NeedsUpdate += MainGrid_NeedsUpdate;

            this.MouseUp += LocalTemplateBrowser_MouseUp;
            this.TouchUp += LocalTemplateBrowser_TouchUp;
        }

        /// <summary>
        /// Reloads the current category from its first item, or the folder passed as sender when
        /// sender is a string naming an existing directory; a null current category loads nothing,
        /// and the paging counters are not reset here.
        /// </summary>
        private void MainGrid_NeedsUpdate(object sender, EventArgs e)
        {
            String dir = this.CurrentCategory;
            if (sender is string && ZetaLongPaths.ZlpIOHelper.DirectoryExists((String)sender))
            {
                dir = (String)sender;
            }
            LoadCategoriesAsync(dir, 0, -1, false);
        }

        /// <summary>
        /// Touch and mouse releases both feed Select with the point relative to this control, so
        /// the double-release check treats them alike.
        /// </summary>
        private void LocalTemplateBrowser_TouchUp(object sender, TouchEventArgs e)
        {
            var point = e.GetTouchPoint(this).Position;
            this.Select(e.OriginalSource, point);
        }

        private void LocalTemplateBrowser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);
            this.Select(e.OriginalSource, point);
        }

        /// <summary>
        /// Closing the grid closes the hosting dialog passed to the constructor.
        /// </summary>
        private void MainGrid_Closed(object sender, EventArgs e)
        {
            Dialog.Close();
        }


        /// <summary>
        /// Only moves the counter back; nothing is reloaded.
        /// </summary>
        private void MainGrid_Previous(object sender, EventArgs e)
        {
            NextCounter--;
        }

        /// <summary>
        /// Fetches the next block of nine only the first time NextCounter passes MaxNext. Example
        /// from a fresh folder with both at 0: Next makes 1 &gt; 0, appends items 9 to 17 and sets
        /// MaxNext to 1; Previous then Next returns to 1 and loads nothing; another Next makes 2
        /// &gt; 1 and appends 18 to 26. Categories page while CurrentImageFolder is null, images
        /// otherwise.
        /// </summary>
        private void MainGrid_Next(object sender, EventArgs e)
        {
            NextCounter++;
            if (CurrentCategory != null && CurrentImageFolder == null)
            {
                if (NextCounter > MaxNext)
                {
                    LoadCategoriesAsync(CurrentCategory, NextCounter * 9, (NextCounter * 9) + 9, true);
                    MaxNext++;
                }
            }
            else if (CurrentImageFolder != null)
            {
                if (NextCounter > MaxNext)
                {
                    LoadImagesAsync(CurrentImageFolder, NextCounter * 9, (NextCounter * 9) + 9, true);
                    MaxNext++;
                }
            }
        }

        /// <summary>
        /// Raised after the dialog flash in MainGrid_Dropped, passing MainGrid's drop arguments on
        /// unchanged with this control as sender.
        /// </summary>
        public event TELVAREN.WPF.Controls.DropLayer.DropLayerEventHandler Dropped;

        private void MainGrid_Dropped(object sender, DropLayerEventArgs args)
        {
            // Finds the enclosing EmptyDialog; without one the flash is skipped but Dropped is
            // still raised.
            var dialog = (EmptyDialog)TELVAREN.WPF.Controls.Helpers.VisualHierarchyHelper.GetTreeElementTypeOf(typeof(EmptyDialog), this);
            if (dialog != null)
            {
                // Animates the background colour to fully transparent over 120 ms and, through
                // AutoReverse, back again, a 240 ms flash; the property path requires
                // BaseGrid.Background to be a SolidColorBrush.
                ColorAnimation animation = new ColorAnimation(Color.FromArgb(0, 0, 0, 0), new Duration(new TimeSpan(0, 0, 0, 0, 120)));
                animation.EasingFunction = new ExponentialEase();
                animation.AutoReverse = true;

                Storyboard sb = new Storyboard();
                sb.Children.Add(animation);

                Storyboard.SetTarget(animation, dialog.BaseGrid);
                Storyboard.SetTargetProperty(animation, new PropertyPath("(Background).(SolidColorBrush.Color)"));
                sb.Begin(dialog.BaseGrid);
            }

            if (Dropped != null)
            {
                Dropped(this, args);
            }
        }

        /// <summary>
        /// Runs on every mouse or touch release over the control; o is the original event source
        /// and may be any element inside a thumbnail.
        /// </summary>
        private void Select(object o, Point position)
        {
            bool raise = false;
            // Opens a category only on a second release within 10 pixels on both axes of the
            // previous one. Trace: a release at (100,100) sets clickedOnce; one at (105,103)
            // raises and clears it; one at (130,100) instead raises nothing, keeps clickedOnce set
            // and moves the reference point, so the next release near (130,100) opens.
            if (Math.Abs(this.lastMousePosition.X - position.X) < 10 && Math.Abs(this.lastMousePosition.Y - position.Y) < 10 || this.clickedOnce == false)
            {
                if (this.clickedOnce)
                {
                    raise = true;
                    this.clickedOnce = false;
                }
                else
                    this.clickedOnce = true;
            }
            this.lastMousePosition = position;
            if (raise == false)
                return;

            //If not null and if the clicked on object is an Category
            if (o != null && o is FrameworkElement)
            {
                // Walks up from the hit element to its CategoryThumbnailImage; releases outside
                // one, or on a thumbnail whose item is blocked, are ignored.
                o = CompositionHelper.FindParentType(typeof(CategoryThumbnailImage), o as FrameworkElement);
                if (o == null || o is IThumbHasItemMenu && (o as IThumbHasItemMenu).ItemBlocked)
                    return;

                string dir = (o as CategoryThumbnailImage).OriginalDir;
                //If one is working break and request next dir.
                if (this.CategoryAsyncWorker.IsBusy || this.ImageAsyncWorker.IsBusy)
                {
                    // A load is running: remember the folder and cancel both workers. CancelAsync
                    // only sets CancellationPending, which neither DoWork reads, so the current
                    // step completes and its completion handler sees NextSelection and loads the
                    // folder through LoadCategoriesAsync, which does the existence check.
                    NextSelection = dir;
                    ImageAsyncWorker.CancelAsync();
                    CategoryAsyncWorker.CancelAsync();
                }
                else
                {
                    // A blank or missing folder shows a warning and leaves the view, counters and
                    // back button as they were.
                    if (String.IsNullOrWhiteSpace(dir) == false && ZetaLongPaths.ZlpIOHelper.DirectoryExists(dir))
                    {
                        LoadCategoriesAsync(dir, 0, -1, false);
                    }
                    else
                    {
                        MessageBox.Show(LangSource.Get("ReslibFolderNotFound"), LangSource.Get("ReslibFolderNotFoundCap"),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                //Reset navigation counter
                NextCounter = 0;
                // A new folder starts at page zero, so its first Next fetches items 9 to 17.
                MaxNext = 0;
                this.BackBtnGrid.Children.Clear();
                if (dir != TELVAREN.WPF.Controls.Helpers.ResLibHelper.TemplatePath)
                {
                    String backDir = "";
                    // The custom library folder leads back to the template root; any other folder
                    // leads to its parent, built by dropping the last backslash segment: C:\T\A\B
                    // gives C:\T\A. A path without a backslash yields an empty backDir and no back
                    // button.
                    if (dir == TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder)
                    {
                        backDir = TELVAREN.WPF.Controls.Helpers.ResLibHelper.TemplatePath;
                    }
                    else
                    {
                        var bj = dir.Split('\\');
                        if (bj.Length >= 2)
                        {
                            for (int i = 0; i < bj.Length - 1; i++)
                            {
                                backDir += bj[i];
                                if (i != bj.Length - 2)
                                {
                                    backDir += "\\";
                                }
                            }

                        }
                    }
                    if (String.IsNullOrEmpty(backDir) == false)
                    {
                        CategoryThumbnailImage backImg = this.CreateBackCategory(backDir);
                        if (backImg != null)
                        {
                            // The back item is a category thumbnail shown at 40 percent scale on
                            // its MainGrid.
                            ScaleTransform transform = new ScaleTransform(0.4, 0.4);
                            backImg.MainGrid.RenderTransform = transform;
                            this.BackBtnGrid.Children.Add(backImg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the back-button thumbnail for dir from the first loadable image of each
        /// subfolder, then the back-folder icon named in the language resources. Returns null when
        /// dir is blank or missing, which the caller checks.
        /// </summary>
        private CategoryThumbnailImage CreateBackCategory(string dir)
        {
            if (String.IsNullOrWhiteSpace(dir) == false && ZetaLongPaths.ZlpIOHelper.DirectoryExists(dir))
            {
                var textures = this.GetDirectories(dir);

                var thumbImg = new CategoryThumbnailImage(dir, false);
                // maxCnt is the smaller of five and the subfolder count; the loop below stops once
                // thumbImg.Count exceeds it.
                int maxCnt = 5;
                if (textures.Length < maxCnt)
                {
                    maxCnt = textures.Length;
                }

                //Load up to five things
                foreach (var c in textures)
                {
                    if (String.IsNullOrWhiteSpace(c) == false && ZetaLongPaths.ZlpIOHelper.DirectoryExists(c))
                    {
                        var textures2 = TELVAREN.WPF.Controls.Helpers.ResLibHelper.GetImagesByPath(c, true, true);
                        if (textures2.Length != 0)
                        {
                            // One image per subfolder; a failure raises the limit by one so the
                            // next file is tried. Example: with images a, b, c and a failing,
                            // ddMaxCnt becomes 2 and b is tried; if every file fails, the loop
                            // breaks once the limit passes the image count.
                            int ddMaxCnt = 1;
                            if (textures2.Length < ddMaxCnt)
                            {
                                ddMaxCnt = textures2.Length;
                            }
                            int i = 0;
                            for (i = 0; i < ddMaxCnt; i++)
                            {

                                try
                                {
                                    thumbImg.AddThumb(new LazyThumb(thumbImg, textures2[i]));

                                }
                                catch (Exception ex)
                                {
                                    log.Debug(ex.Message);
                                    log.Debug(ex.StackTrace);
                                    ddMaxCnt++; //Increment to allow skipping this error
                                    if (ddMaxCnt > textures2.Length)
                                        break;
                                }
                            }
                        }
                        if (thumbImg.Count > maxCnt) //If thumb reaches this count return
                            break;
                    }

                }
                thumbImg.AddThumb(new BitmapImage(new Uri(ResHelper.GetImagePath(LangSource.Get("BackFolderImgName")),
                                                      UriKind.RelativeOrAbsolute)));
                return thumbImg;
            }
            return null;
        }

        /// <summary>
        /// Synchronous counterpart of LoadImagesAsync: builds every ThumbnailImage at once, titled
        /// with the file name after the last backslash and with its item menu set from
        /// withItemMenu, skips files whose construction throws, then hands the list to MainGrid.
        /// </summary>
        private void LoadImages(string folder, bool withItemMenu)
        {
            var reslibimgs = TELVAREN.WPF.Controls.Helpers.ResLibHelper.GetImagesByPath(folder, true, true);
            IList<FrameworkElement> reslibthumps = new List<FrameworkElement>();
            foreach (var c in reslibimgs)
            {
                try
                {
                    var xpaths = c.Split('\\');
                    var element = new ThumbnailImage(c, c, xpaths[xpaths.Length - 1], ImageType.LocalImage);
                    element.RootWindow = this.MainGrid.RootWindow;
                    element.MenuEnabled = withItemMenu;
                    reslibthumps.Add(element);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);

                }
            }
            this.MainGrid.SetThumbs(reslibthumps, false);
            this.MainGrid.Folder = folder;
            this.MainGrid.StartLoading();
        }

        /// <summary>
        /// Loads every image in folder from index 0 and records folder as MainGrid.Folder.
        /// </summary>
        private void LoadImagesAsync(string folder)
        {
            LoadImagesAsync(folder, 0, -1, false);
            this.MainGrid.Folder = folder;
        }

        /// <summary>
        /// Starts the image chain for folder over indices [start, end), with end -1 meaning all
        /// images. Setting CurrentImageFolder switches MainGrid_Next to image paging. An exception
        /// while listing the folder is logged, and the thumbs are then not cleared, since clearing
        /// comes after the listing.
        /// </summary>
        private void LoadImagesAsync(string folder, int start, int end, bool append)
        {
            this.MainGrid.FolderControlsVisible = false;
            try
            {
                var reslibimgs = TELVAREN.WPF.Controls.Helpers.ResLibHelper.GetImagesByPath(folder);

                
                ThumbnailImageHelperObject o = new ThumbnailImageHelperObject();
                o.ImagePaths = reslibimgs;
                o.ImgInd = start;
                // Example: start 9 and end 18 load indices 9 to 17, stopping earlier if the folder
                // has fewer images.
                if (end == -1)
                    o.MaxImg = o.ImagePaths.Length;
                else
                    o.MaxImg = end;
                if (!append)
                    this.MainGrid.ClearThumbs();
                this.CurrentImageFolder = folder;
                LoadNextImage(o);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts async load processing for next image element.
        /// </summary>
        private void LoadNextImage(ThumbnailImageHelperObject o)
        {
            // Adds an empty ThumbnailImage as a placeholder before the worker runs, so items keep
            // their folder order; does nothing once the index is past the last image, which ends
            // the chain.
            if (o.ImgInd < o.ImagePaths.Length)
            {
                var ThumbnailImage = new ThumbnailImage();
                ThumbnailImage.RootWindow = this.MainGrid.RootWindow;
                o.Thumb = ThumbnailImage;
                MainGrid.AddThumb(ThumbnailImage);
                ImageAsyncWorker.RunWorkerAsync(o);
            }
        }

        /// <summary>
        /// This method will be called if the current loading action has been finished.
        /// </summary>
        /// <param name="sender">Worker</param>
        /// <param name="e">Async worker arguments</param>
        private void ImageAsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Test if we canceled do stuff else regular procedure.
            if (String.IsNullOrEmpty(NextSelection) && e.Result != null)
            {
                var o = e.Result as ThumbnailImageHelperObject;
                // A null Img means no thumbnail was made for this file, so its placeholder is
                // taken out of the grid.
                if (o.Img != null)
                {
                    o.Thumb.ImageSrc = o.Img;
                    o.Thumb.Description = o.Description;
                    o.Thumb.Type = o.Type;
                }
                else
                {
                    this.MainGrid.RemoveThumb(o.Thumb);
                }
                //If our last read index isnt the last element of the dir call this function again.
                if (o.ImgInd < o.MaxImg)
                {
                    LoadNextImage(e.Result as ThumbnailImageHelperObject);
                }
                else
                {
                    this.MainGrid.StartLoading();
                }
            }
            else
            {
                // A pending selection wins: the finished step's result is dropped and loading
                // restarts at that folder.
                String routeToDir = NextSelection;
                NextSelection = null;
                LoadCategoriesAsync(routeToDir, 0, -1, false);
            }
        }

        /// <summary>
        /// Work of the BackgroundWorker will be done here.
        /// </summary>
        /// <param name="sender">Worker instance</param>
        /// <param name="e">Arguments</param>
        private void ImageAsyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The LazyThumb is created through Dispatcher.Invoke, which
            // blocks until the UI thread has run it; an exception there is logged and the step
            // still fills in the description and advances the index.
            var o = e.Argument as ThumbnailImageHelperObject;
            try
            {
                Dispatcher.Invoke(new Action(() =>
                    {
                        if (o.ImgInd < o.ImagePaths.Length)
                            o.Img = new LazyThumb(o.Thumb, o.ImagePaths[o.ImgInd]);

                    }));
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            // Description is the file name after the last backslash, so C:\T\A\pic.png gives
            // pic.png; ImgInd then moves on for the completion handler.
            var xpaths = o.ImagePaths[o.ImgInd].Split('\\');
            o.Description = xpaths[xpaths.Length - 1];
            o.Type = ImageType.LocalImage;
            o.Thumb.OriginalPath = o.ImagePaths[o.ImgInd];
            o.ImgInd++;
            e.Result = o;
        }

        /// <summary>
        /// Lists root's subfolders and starts the category chain over subfolders [start, end), end
        /// -1 meaning all. Blank or missing roots are ignored. If the category worker is busy, root
        /// is only parked in NextSelection and the worker cancelled; its completion handler then
        /// loads root.
        /// </summary>
        private void LoadCategoriesAsync(string root, int start, int end, bool append)
        {
            if (String.IsNullOrWhiteSpace(root) == false && ZetaLongPaths.ZlpIOHelper.DirectoryExists(root))
            {
                if (CategoryAsyncWorker.IsBusy)
                {
                    NextSelection = root;
                    CategoryAsyncWorker.CancelAsync();
                    return;
                }
                this.MainGrid.FolderControlsVisible = false;
                this.MainGrid.Folder = root;
                // Paging passes append true so new categories go after those already shown.
                if (!append)
                    this.MainGrid.ClearThumbs();
                List<string> dirs = new List<string>();
                foreach (ZlpDirectoryInfo textureDir in ZetaLongPaths.ZlpIOHelper.GetDirectories(root, "*"))
                {
                    dirs.Add(textureDir.OriginalPath);
                }

                // A folder without subfolders is shown as images instead, over its full range.
                if (dirs.Count == 0)
                {
                    LoadImagesAsync(root);
                    return;
                }
                // Clearing CurrentImageFolder makes MainGrid_Next page categories.
                this.CurrentImageFolder = null;
                CategoryBrowserHelperObject o = new CategoryBrowserHelperObject();
                o.Thumb = null;
                // Preview list for the first subfolder of the range; start must index an existing
                // subfolder because dirs[start] is read directly.
                o.ImagePaths = TELVAREN.WPF.Controls.Helpers.ResLibHelper.GetImagesByPath(dirs[start], true, true);
                o.ImageInd = 0;
                // Up to three preview steps per category; the completion handler raises this when
                // a step yields nothing and enough images remain.
                o.Max = 3;
                o.Dirs = dirs.ToArray();
                o.DirInd = start;
                if (end == -1)
                    o.MaxDir = dirs.Count;
                else
                    o.MaxDir = end;
                this.CurrentCategory = root;
                LoadNextCategory(o);
            }
        }

        private void LoadCategoriesAsync(string root)
        {
            LoadCategoriesAsync(root, 0, -1, false);
        }

        /// <summary>
        /// Starts the async worker for the next category.
        /// </summary>
        private void LoadNextCategory(CategoryBrowserHelperObject o)
        {
            // Adds the placeholder category for Dirs[DirInd], titled with its last path segment,
            // before its previews load. The item menu is enabled only for folders whose path
            // contains CustomLibFolder but is not that folder itself.
            var thumb = new CategoryThumbnailImage(o.Dirs[o.DirInd], true);
            thumb.RootWindow = this.MainGrid.RootWindow;
            if (o.Dirs[o.DirInd].Contains(TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder) && o.Dirs[o.DirInd] != TELVAREN.WPF.Controls.Helpers.ResLibHelper.CustomLibFolder)
            {
                thumb.MenuEnabled = true;
            }
            o.Thumb = thumb;
            var xpaths = o.Dirs[o.DirInd].Split('\\');
            thumb.Title = xpaths[xpaths.Length - 1];
            MainGrid.AddThumb(thumb);
            CategoryAsyncWorker.RunWorkerAsync(o);
        }

        /// <summary>
        /// This method will be called if the current loading action has been finished.
        /// </summary>
        /// <param name="sender">Worker</param>
        /// <param name="e">Async worker arguments</param>
        private void CategoryAsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //Test if we canceled do stuff else regular procedure.
            if (String.IsNullOrEmpty(NextSelection) && e.Result != null)
            {
                var o = e.Result as CategoryBrowserHelperObject;
                // ImageInd counts steps, whether or not the step produced an image.
                o.ImageInd++;
                if (o.Src != null)
                {
                    o.Thumb.AddThumb(o.Src);
                }
                else
                    if (o.ImagePaths.Length > o.Max + 1)
                    {//if there are more to come increment magic height. (happens if there are corrupted images.)
                        o.Max++;
                    }
                //If our last read index isnt the last element of the dir call this function again.
                if (o.ImageInd < o.Max)
                {
                    this.CategoryAsyncWorker.RunWorkerAsync(o);
                }
                else
                {
                    // Category finished: reset the step, move to the next subfolder and load its
                    // preview list, or end the chain with StartLoading once Dirs or MaxDir is
                    // reached.
                    o.ImageInd = 0;
                    o.DirInd++;
                    if (o.DirInd < o.Dirs.Length && o.DirInd < o.MaxDir)
                    {
                        string[] imgs = TELVAREN.WPF.Controls.Helpers.ResLibHelper.GetImagesByPath(o.Dirs[o.DirInd], true, true);
                        o.ImagePaths = imgs;
                        LoadNextCategory(o);
                    }
                    else
                    {
                        MainGrid.StartLoading();
                    }
                }
            }
            else
            {
                String routeToDir = NextSelection;
                NextSelection = null;
                LoadCategoriesAsync(routeToDir, 0, -1, false);
            }
        }

        /// <summary>
        /// Work of the BackgroundWorker will be done here.
        /// </summary>
        /// <param name="sender">Worker instance</param>
        /// <param name="e">Arguments</param>
        private void CategoryAsyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each step therefore takes at least 40 ms, so three steps give at least 120 ms per
            // category.
            Thread.Sleep(40); //Make sure we wont accidently fetch something weired. magic.
            var o = e.Argument as CategoryBrowserHelperObject;
            if (o.ImageInd < o.ImagePaths.Length)
            {
                try
                {
                    // BeginInvoke queues the LazyThumb creation on the UI thread and returns at
                    // once, unlike the Dispatcher.Invoke in the image worker.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        o.Src = new LazyThumb(o.Thumb, o.ImagePaths[o.ImageInd]);
                    }));
                }
                catch (Exception ex)
                {

                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }
            else
            {
                // Only the first step of a folder with no images yields the empty-folder icon;
                // later steps of such a folder, and steps past the last image of any folder, give
                // null so nothing is added. Example: for an empty folder, step 0 adds the icon and
                // steps 1 and 2 add nothing.
                if (o.ImageInd == 0 && o.ImagePaths.Length == 0)
                {
                    Dispatcher.Invoke(new Action(() =>
                        {
                            o.Src = new Image() { Source = new BitmapImage(new Uri(ResHelper.GetImagePath(LangSource.Get("EmptyFolderImgName")),
                                                      UriKind.RelativeOrAbsolute)) };
                        }));
                }
                else
                {
                    o.Src = null;
                }


            }
            e.Result = o;

        }

        /// <summary>
        /// Synchronous counterpart of LoadCategoriesAsync: builds one category thumbnail per
        /// subfolder that has images, titled with its last path segment, and hands the list to
        /// MainGrid; a root without subfolders falls back to LoadImagesAsync.
        /// </summary>
        private void LoadCategories(string root)
        {
            IList<FrameworkElement> reslibthumps = new List<FrameworkElement>();
            string[] textureDirs = GetDirectories(root);
            if (textureDirs.Length == 0)
            {
                LoadImagesAsync(root);
                return;
            }
            foreach (var c in textureDirs)
            {
                var textures = TELVAREN.WPF.Controls.Helpers.ResLibHelper.GetImagesByPath(c);
                if (textures.Length != 0)
                {
                    var thumbImg = new CategoryThumbnailImage(c, true);

                    // Up to three previews per category. From the second image on, the decode
                    // width is 60 for the last and 10 otherwise: with three images index 1 gets 10
                    // and index 2 gets 60; with two, index 1 gets 60.
                    int maxCnt = 3;
                    if (textures.Length < maxCnt)
                    {
                        maxCnt = textures.Length;
                    }
                    int i = 0;
                    for (i = 0; i < maxCnt; i++)
                    {

                        try
                        {
                            BitmapImage img = new BitmapImage();
                            if (i >= 1)
                            {
                                img.BeginInit();
                                img.UriSource = new Uri(textures[i]);
                                if (i == maxCnt - 1) img.DecodePixelWidth = 60;
                                else img.DecodePixelWidth = 10;
                                img.EndInit();
                                img.Freeze();
                            }
                            thumbImg.AddThumb(img);

                        }
                        catch (Exception ex)
                        {
                            log.Debug(ex.Message);
                            log.Debug(ex.StackTrace);
                        }
                    }
                    if (thumbImg != null)
                    {
                        var xpaths = c.Split('\\');
                        thumbImg.Title = xpaths[xpaths.Length - 1];
                        reslibthumps.Add(thumbImg);
                    }
                }

            }
            this.MainGrid.SetThumbs(reslibthumps, false);
        }

        /// <summary>
        /// Shows one thumbnail per found file, skipping names that start with a dot; each is a
        /// CategoryThumbnailImage for the file's folder, titled with the file name without
        /// extension.
        /// </summary>
        private void LoadSearchResults(ZlpFileInfo[] searchfilepaths)
        {
            IList<FrameworkElement> reslibthumps = new List<FrameworkElement>();
            foreach (var c in searchfilepaths)
            {
                if (c.Name[0] != '.')
                {
                    var thumbImg = new CategoryThumbnailImage(c.Directory.FullName, true);

                    // maxCnt is a size here: previews are 60 wide and 45 high (60 times 0.75).
                    int maxCnt = 60;
                    string cpath = c.OriginalPath;
                    try
                    {
                        // Image-string files go through NImageHelper, XAML and zipped XAML are
                        // rendered to a bitmap, and anything else is decoded as a bitmap 60 pixels
                        // wide. A failure is logged and the thumbnail is still listed, without a
                        // preview.
                        if (FileImporter.GetFileTypeByPath(cpath) == FileTypes.ImageStringFormat)
                        {
                            var img = FileImporter.ImportAsImageStringFile(cpath);
                            thumbImg.AddThumb(new Image() { Source = Images.NImageHelper.GetBitmapImageFromString(img, maxCnt) }, maxCnt, maxCnt * 0.75);
                        }
                        else if (FileImporter.GetFileTypeByPath(cpath) == FileTypes.XAMLFormat ||
                            FileImporter.GetFileTypeByPath(cpath) == FileTypes.XAMLZipFormat)
                        {
                            var img = FileImporter.ImportXAML(cpath);
                            BitmapSource source = UIConverter.ConvertToBitmapSource(img);
                            thumbImg.AddThumb(new Image() { Source = source }, maxCnt, maxCnt * 0.75);
                        }
                        else
                        {
                            BitmapImage img = new BitmapImage();

                            img.BeginInit();
                            img.UriSource = new Uri(cpath);
                            img.DecodePixelWidth = maxCnt;
                            img.EndInit();
                            img.Freeze();
                            thumbImg.AddThumb(new Image() { Source = img }, maxCnt, maxCnt * 0.75);

                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.Message);
                        log.Debug(ex.StackTrace);
                    }
                    if (thumbImg != null)
                    {
                        thumbImg.Title = System.IO.Path.GetFileNameWithoutExtension(c.Name);
                        reslibthumps.Add(thumbImg);
                    }
                }
            }
            MainGrid.SetThumbs(reslibthumps, false);
        }

        /// <summary>
        /// Returns the immediate subfolders of root as their OriginalPath strings.
        /// </summary>
        private string[] GetDirectories(string root)
        {
            var dirs = new List<string>();
            // Note that there's an overloaded version of GetDirectories
            // that takes an SearchOption parameter and fills the array 
            // with all the subdirectories.
            ZlpDirectoryInfo[] textureDirs = ZetaLongPaths.ZlpIOHelper.GetDirectories(root, "*");
            foreach (ZlpDirectoryInfo textureDir in textureDirs)
            {
                dirs.Add(textureDir.OriginalPath);
            }
            return dirs.ToArray();
        }
    }
}
