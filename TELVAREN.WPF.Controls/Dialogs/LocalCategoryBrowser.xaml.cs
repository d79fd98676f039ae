/*
 * Shows a resource library folder tree as thumbnails in the MainGrid image picker. A folder with
 * subfolders becomes category tiles, each given a few preview images that are fetched one per
 * CategoryAsyncWorker pass. A folder without subfolders shows its images instead, fetched one per
 * ImageAsyncWorker pass, or all at once for folders under the custom library. A double click or
 * tap on a tile opens its folder and adds a back tile. A folder chosen while a worker is busy
 * waits in NextSelection until the running pass completes, and Next pages forward nine items at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TELVAREN.WPF.Controls.DropLayer;

using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Interfaces;
using TELVAREN.WPF.Controls.IO;
using ZetaLongPaths;

using Image = System.Windows.Controls.Image;
using System.IO;

using Red = TELVAREN.IntelliSpace.Res.ResHelper;
using Lang = TELVAREN.WPF.Controls.LangSource;
    

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for LocalCategoryBrowser.xaml
    /// </summary>
    public partial class LocalCategoryBrowser : UserControl, ICanIgnoreTransform
    {
        /// <summary>
        /// Receives only Debug-level messages and stack traces of exceptions caught while building
        /// thumbnails.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(LocalCategoryBrowser));

        /// <summary>
        /// Runs one category preview per pass; its completion handler decides whether to start
        /// another pass, move on to the next folder or load a pending NextSelection.
        /// </summary>
        BackgroundWorker CategoryAsyncWorker;
        /// <summary>
        /// Runs one image thumbnail per pass, chained in the same way by its completion handler.
        /// </summary>
        BackgroundWorker ImageAsyncWorker;
        /// <summary>
        /// Folder asked for while a worker was busy. A non-empty value makes either completion
        /// handler drop its result, clear this field and load that folder instead.
        /// </summary>
        private string NextSelection;
        /// <summary>
        /// Folder currently shown as category tiles. It is set to null when a folder without
        /// subfolders switches the view to images, which stops Next from paging categories.
        /// </summary>
        private string CurrentCategory;
        /// <summary>
        /// Folder whose images are being paged; set to null whenever category tiles are loaded.
        /// </summary>
        private string CurrentImageFolder;
        /// <summary>
        /// Page index moved by Next and Previous; page n covers items n*9 up to, but not including,
        /// n*9+9.
        /// </summary>
        private int NextCounter;
        /// <summary>
        /// Highest page already loaded into the grid; only moving past it triggers a new load.
        /// </summary>
        private int MaxNext;
        private IEmptyDialog Dialog;
        public bool IsTransformAllowed { get; set; }
        /// <summary>
        /// Write-only; forwards the value to the image picker.
        /// </summary>
        public bool IsDropping
        {
            set { MainGrid.IsDropping = value; }
        }

        /// <summary>
        /// Re-raised from MainGrid.Dropped with the same arguments, after the dialog flash.
        /// </summary>
        public event DropLayerEventHandler Dropped;

        public ImagePicker ImageGrid
        {
            get { return MainGrid; }
        }

        /// <summary>
        /// Hooks up both workers and the picker events. With startSyncing it makes sure the custom
        /// library folder exists, ignoring any failure, and then starts loading the library root.
        /// root becomes the picker's RootWindow, which the loaders copy onto the thumbnails they
        /// build.
        /// </summary>
        public LocalCategoryBrowser(IEmptyDialog dialog, Window root, bool startSyncing=true)
        {
            InitializeComponent();
            MainGrid.RootWindow = root;

            Dialog = dialog;
            CategoryAsyncWorker = new BackgroundWorker();
            CategoryAsyncWorker.DoWork += CategoryAsyncWorker_DoWork;
            CategoryAsyncWorker.RunWorkerCompleted +=CategoryAsyncWorker_RunWorkerCompleted;
            CategoryAsyncWorker.WorkerSupportsCancellation = true;
            ImageAsyncWorker = new BackgroundWorker();
            ImageAsyncWorker.DoWork +=ImageAsyncWorker_DoWork;
            ImageAsyncWorker.RunWorkerCompleted +=ImageAsyncWorker_RunWorkerCompleted;
            ImageAsyncWorker.WorkerSupportsCancellation = true;
            IsTransformAllowed = false;

            if (startSyncing)
            {
                try
                {
                    if (!ZlpIOHelper.DirectoryExists(ResLibHelper.CustomLibFolder))
                    {
                        
                        Directory.CreateDirectory(ResLibHelper.CustomLibFolder);
                    }
                }
                catch (Exception)
                {
                }
                // Does nothing when LibPath is blank or missing; otherwise it clears the grid and
                // starts the first category pass.
                LoadCategoriesAsync(ResLibHelper.LibPath, 0, -1, false);
            }

            MainGrid.Closed += MainGrid_Closed;
            MainGrid.IsDropping = false;
            MainGrid.Dropped += MainGrid_Dropped;
            MainGrid.Next += MainGrid_Next;
            MainGrid.Previous +=MainGrid_Previous;

            MainGrid.NeedsUpdate += MainGrid_NeedsUpdate;

            MouseUp += LocalCategoryBrowser_MouseUp;
            TouchUp += LocalCategoryBrowser_TouchUp;
        }

        /// <summary>
        /// Loads all search results to UI.
        /// </summary>
        /// <param name="thumbs"></param>
        /// <param name="keyword"></param>
        public void ShowSearchResults(IList<FrameworkElement> thumbs, string keyword)
        {
            // Invoke blocks the caller until the grid contents are replaced, so this can be called
            // from a background thread.
            Dispatcher.Invoke(() =>
            {
                MainGrid.ClearThumbs();
                MainGrid.SetThumbs(thumbs, false);
            });
        }

        /// <summary>
        /// A string sender naming an existing directory is reloaded; otherwise the current category
        /// is. In image view CurrentCategory can be null, and the reload then does nothing because
        /// LoadCategoriesAsync ignores blank paths.
        /// </summary>
        private void MainGrid_NeedsUpdate(object sender, EventArgs e)
        {
            string pathToUpdate = CurrentCategory;
            if (sender is string && ZlpIOHelper.DirectoryExists(((string)sender)))
            {
                pathToUpdate = (string)sender;
            }
            LoadCategoriesAsync(pathToUpdate, 0, -1, false);
        }

        /// <summary>
        /// Touch and mouse releases both go through Select, which does its own double-tap
        /// detection.
        /// </summary>
        private void LocalCategoryBrowser_TouchUp(object sender, TouchEventArgs e)
        {
            Select(e.OriginalSource, e.GetTouchPoint(this).Position);
        }

        private void LocalCategoryBrowser_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Select(e.OriginalSource, e.GetPosition(this));
        }

        void MainGrid_Closed(object sender, EventArgs e)
        {
            // Closing the picker closes the hosting dialog.
            Dialog.Close();
        }

        /// <summary>
        /// Only moves the counter back; pages already loaded stay in the grid, so going back needs
        /// no reload.
        /// </summary>
        void MainGrid_Previous(object sender, EventArgs e)
        {
            NextCounter--;
        }

        void MainGrid_Next(object sender, EventArgs e)
        {
            NextCounter++;
            // A step past the loaded pages is undone while either worker is busy, so no new page
            // is requested while another load is running.
            if (NextCounter > MaxNext && (CategoryAsyncWorker.IsBusy || ImageAsyncWorker.IsBusy))
            {
                NextCounter--;
                return;
            }
            // Example: on page 1 with MaxNext at 1, Next sets NextCounter to 2, appends subfolders
            // 18 to 26 of the current category to the grid, and marks page 2 as loaded.
            if (CurrentCategory != null && NextCounter > MaxNext)
            {
                LoadCategoriesAsync(CurrentCategory, NextCounter * 9, NextCounter * 9 + 9, true);
                MaxNext++;
            }
            else if (CurrentImageFolder != null && NextCounter > MaxNext)
            {
                // Same nine-item window for the image folder; category paging is tried first when
                // both fields are set.
                LoadImagesAsync(CurrentImageFolder, NextCounter * 9, NextCounter * 9 + 9, true); // append with ImageGrid
                MaxNext++;
            }
        }


        void MainGrid_Dropped(object sender, DropLayerEventArgs args)
        {
            // Looks up the enclosing EmptyDialog; without one, the event is only forwarded.
            EmptyDialog container =
                (EmptyDialog) VisualHierarchyHelper.GetTreeElementTypeOf(typeof(EmptyDialog), this);
            if (container != null)
            {
                
                //make the background of the dialog transparent for a small moment
                ColorAnimation transparency =
                    new ColorAnimation(Color.FromArgb(0, 0, 0, 0), new Duration(new TimeSpan(0, 0, 0, 0, 120)));
                transparency.EasingFunction = new ExponentialEase();
                transparency.AutoReverse = true;
                Storyboard wipeStoryboard = new Storyboard();
                wipeStoryboard.Children.Add(transparency);
                Storyboard.SetTarget(transparency, container.BaseGrid);
                // The property path only resolves when BaseGrid's Background is a SolidColorBrush;
                // AutoReverse brings the colour back after the 120 ms fade.
                Storyboard.SetTargetProperty(transparency, new PropertyPath("(Background).(SolidColorBrush.Color)"));
                wipeStoryboard.Begin(container.BaseGrid);
                
                
                
            }

            


            if (Dropped != null)
            {
                Dropped(this, args);
            }

        }

        /// <summary>
        /// Position of the previous release, which Select compares with the current one.
        /// </summary>
        Point lastMousePosition;
        /// <summary>
        /// True after a first release that has not yet been paired into a double click.
        /// </summary>
        bool clickedOnce = false;
        /// <summary>
        /// A release counts as a double click when it follows a recorded release and lies under 10
        /// px from it on both axes; no time limit applies. Example: (100,100) then (105,98) is a
        /// double click. (100,100) then (150,100) is not, but (150,100) becomes the new reference,
        /// so a following (152,101) is a double click.
        /// </summary>
        private void Select(object o, Point position)
        {
            bool doubleClicked = false;
            if ((Math.Abs(lastMousePosition.X - position.X) < 10 && Math.Abs(lastMousePosition.Y - position.Y) < 10) ||
                !clickedOnce)
            {
                if (clickedOnce)
                {
                    doubleClicked = true;
                    clickedOnce = false;
                }
                else
                {
                    clickedOnce = true;
                }
            }
            lastMousePosition = position;


            if (doubleClicked==false)
            {
                return;
            }

            if (o != null && o is FrameworkElement)
            {
                // Climbs from the hit element to its CategoryThumbnailImage; a null result is
                // ignored, as are tiles whose item is blocked.
                o = CompositionHelper.FindParentType(typeof (CategoryThumbnailImage), o as FrameworkElement);

                if (o != null && !(o is IThumbHasItemMenu && ((IThumbHasItemMenu) o).ItemBlocked))
                {
                    string folder = ((CategoryThumbnailImage) o).OriginalDir;

                    // CancelAsync only raises a flag that neither DoWork checks. The running pass
                    // therefore finishes, and its completion handler sees NextSelection and loads
                    // this folder.
                    if (CategoryAsyncWorker.IsBusy || ImageAsyncWorker.IsBusy)
                    {
                        NextSelection = folder;
                        ImageAsyncWorker.CancelAsync();
                        CategoryAsyncWorker.CancelAsync();
                    }
                    else
                    {
                        // A missing folder shows a warning and returns before paging and the back
                        // tile are reset.
                        if (!string.IsNullOrWhiteSpace(folder) && ZlpIOHelper.DirectoryExists(folder))
                        {
                            LoadCategoriesAsync(folder, 0, -1, false);
                        }
                        else
                        {
                            MessageBox.Show(Lang.Get("ReslibFolderNotFound"), Lang.Get("ReslibFolderNotFoundCap"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }
                    // Navigation restarts paging at page 0.
                    NextCounter = 0;
                    MaxNext = 0;
                    BackBtnGrid.Children.Clear();
                    // The library root gets no back tile. The custom library folder is listed
                    // under LibPath by LoadCategoriesAsync, so its back target is LibPath. Other
                    // folders go back to their path minus the last backslash segment, e.g.
                    // C:\Lib\Animals\Cats becomes C:\Lib\Animals. A path without a backslash
                    // leaves backDir empty, so no back tile is added.
                    if (folder != ResLibHelper.LibPath)
                    {
                        string backDir = "";
                        if (folder == ResLibHelper.CustomLibFolder)
                        {
                            backDir = ResLibHelper.LibPath;
                        }
                        else
                        {

                            string[] splittedLinkFolder = folder.Split('\\');
                            if (splittedLinkFolder.Length >= 2)
                            {
                                for (int i = 0; i < splittedLinkFolder.Length - 1; i++)
                                {
                                    backDir += splittedLinkFolder[i];
                                    if (i != splittedLinkFolder.Length - 2)
                                        backDir += "\\";
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(backDir))
                        {
                            CategoryThumbnailImage ct = CreateBackCategory(backDir);

                            if (ct != null)
                            {
                                // The back tile is drawn at 40 percent of its size.
                                ScaleTransform scaleTransform0 = new ScaleTransform(0.4, 0.4);
                                ct.MainGrid.RenderTransform = scaleTransform0;
                                BackBtnGrid.Children.Add(ct);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a tile for dir holding the first loadable image of each subfolder, followed by
        /// the back-folder icon. Returns null when dir is blank or missing.
        /// </summary>
        private CategoryThumbnailImage CreateBackCategory(string dir)
        {
            if (!string.IsNullOrWhiteSpace(dir) && ZlpIOHelper.DirectoryExists(dir))
            {
                string[] dirs = GetDirectories(dir);
                CategoryThumbnailImage ct = new CategoryThumbnailImage(dir, false);
                // Scanning stops once the tile's Count exceeds this cap: 5, or the subfolder count
                // when there are fewer subfolders.
                int subDirCount = 5;

                if (dirs.Length < subDirCount)
                    subDirCount = dirs.Length;

                for (int j = 0; j < dirs.Length; j++)
                {
                    
                    if (!string.IsNullOrWhiteSpace(dirs[j]) && ZlpIOHelper.DirectoryExists(dirs[j]))
                    {
                        string[] strArr = ResLibHelper.GetImagesByPath(dirs[j], true, true);

                        if (strArr.Length > 0)
                        {
                            // When a thumbnail throws, imgCount grows by one so the loop tries the
                            // next file. Example: with 3 files and the first failing, index 1 is
                            // tried next, and the loop stops once every file has been tried.
                            int imgCount = 1;

                            if (strArr.Length < imgCount)
                                imgCount = strArr.Length;
                            for (int i = 0; i < imgCount; i++)
                            {
                                try
                                {
                                    LazyThumb ld = new LazyThumb(ct,strArr[i]);
                                    ct.AddThumb(ld);
                                }
                                catch (Exception ex)
                                {
                                    log.Debug(ex.Message);
                                    log.Debug(ex.StackTrace);
                                    imgCount = imgCount + 1;
                                    if (imgCount > strArr.Length)
                                        break;
                                }
                            }
                        }
                        if (ct.Count > subDirCount)
                            break;
                    }
                }

                ct.AddThumb(new BitmapImage(new Uri(Red.GetImagePath(Lang.Get("BackFolderImgName")),UriKind.RelativeOrAbsolute)));

                return ct;
            }

            return null;
        }

        /// <summary>
        /// Builds every image thumbnail at once on the calling thread, from the full path and the
        /// text after its last backslash. Files whose thumbnail throws are logged and left out, and
        /// withItemMenu turns on each thumbnail's item menu. The list replaces the grid contents
        /// before Folder is set and StartLoading is called.
        /// </summary>
        private void LoadImages(string folder, bool withItemMenu)
        {
            string[] strArr = ResLibHelper.GetImagesByPath(folder, true, true);
            IList<FrameworkElement> res = new List<FrameworkElement>();

             
            foreach (string s in strArr)
            {
                try
                {
                    var sa = s.Split('\\');
                    var ii = new ThumbnailImage(s, s, sa[sa.Length - 1], ImageType.LocalImage)
                    {
                        RootWindow = MainGrid.RootWindow,
                        MenuEnabled = withItemMenu

                    };
                    res.Add(ii);

                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }
                
            MainGrid.SetThumbs(res,false);
            MainGrid.Folder = folder;

            MainGrid.StartLoading();
        }

        private void LoadImagesAsync(string folder)
        {
            // Loads every image of folder, then records it as the picker's Folder.
            LoadImagesAsync(folder,0,-1,false);
            MainGrid.Folder = folder;

        }

        private void LoadImagesAsync(string folder, int start, int end, bool append)
        {
            // end is exclusive, -1 means up to the last image, and append keeps the existing
            // thumbnails. Paths containing CustomLibFolder as a plain substring take the
            // synchronous LoadImages route, which ignores start, end and append and shows the
            // folder controls.
            if (folder.Contains(ResLibHelper.CustomLibFolder))
            {
                try
                {
                    LoadImages(folder, true);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
                MainGrid.FolderControlsVisible = true;
                
            }
            else
            {
                MainGrid.FolderControlsVisible = false;
                try
                {

                    // Other folders get one thumbnail per ImageAsyncWorker pass, from index start
                    // up to MaxImg.
                    string[] strArr = ResLibHelper.GetImagesByPath(folder);

                    ThumbnailImageHelperObject o = new ThumbnailImageHelperObject();
                    o.ImagePaths = strArr;
                    o.ImgInd = start;
                    if (end == -1)
                        o.MaxImg = o.ImagePaths.Length;
                    else
                        o.MaxImg = end;

                    if (!append)
                        MainGrid.ClearThumbs();

                    CurrentImageFolder = folder;
                    LoadNextImage(o);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The empty placeholder goes into the grid before its image exists, so thumbnails appear
        /// in file order. Nothing happens once ImgInd reaches the number of paths.
        /// </summary>
        private void LoadNextImage(ThumbnailImageHelperObject o)
        {
            
            if (o.ImgInd < o.ImagePaths.Length)
            {
                ThumbnailImage img = new ThumbnailImage();
                img.RootWindow = MainGrid.RootWindow;
                o.Thumb = img;
                MainGrid.AddThumb(img);
                ImageAsyncWorker.RunWorkerAsync(o);
            }
        }
        /// <summary>
        /// DoWork has already advanced ImgInd, so the chain continues while the next index is below
        /// MaxImg. Example: start 9 and end 18 fill items 9 to 17, then StartLoading is called.
        /// </summary>
        private void ImageAsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            if (string.IsNullOrEmpty(NextSelection) && e.Result!=null)
            {
                ThumbnailImageHelperObject o = e.Result as ThumbnailImageHelperObject;
                // A placeholder that produced no image is removed from the grid rather than left
                // empty.
                if (o.Img != null)
                {
                    o.Thumb.ImageSrc = o.Img;
                    o.Thumb.Description = o.Description;
                    o.Thumb.Type = o.Type;
                }
                else
                {
                    MainGrid.RemoveThumb(o.Thumb);
                }

                if (o.ImgInd < o.MaxImg)
                    LoadNextImage(e.Result as ThumbnailImageHelperObject);
                else
                {
                    MainGrid.StartLoading();
                }
            }
            else
            {
                // A pending selection discards this result, and its folder is loaded from the
                // start.
                string dir = NextSelection;
                NextSelection = null;
                LoadCategoriesAsync(dir, 0, -1, false);
            }

        }
        /// <summary>
        /// Runs off the UI thread. The LazyThumb is created on the UI thread through
        /// Dispatcher.Invoke, which waits until it exists. The description is the text after the
        /// last backslash, and ImgInd is advanced here for the completion handler.
        /// </summary>
        private void ImageAsyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ThumbnailImageHelperObject o = e.Argument as ThumbnailImageHelperObject;

            try
            {
                Dispatcher.Invoke(() =>
                {
                    if (o.ImgInd < o.ImagePaths.Length)
                        o.Img = new LazyThumb(o.Thumb, o.ImagePaths[o.ImgInd]);
                });
            }
            catch (Exception ex)
            {

                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }

            var st = o.ImagePaths[o.ImgInd].Split('\\');
            o.Description = st[st.Length - 1];
            o.Type = ImageType.LocalImage;
            o.Thumb.OriginalPath = o.ImagePaths[o.ImgInd];
            o.ImgInd++;

            e.Result = o;

        }

        /// <summary>
        /// Blank or missing roots are ignored. If CategoryAsyncWorker is busy, the root is parked
        /// in NextSelection for its completion handler. Otherwise the subfolders of root become
        /// tiles from index start up to end (exclusive, -1 for all), and a root without subfolders
        /// is shown as images instead.
        /// </summary>
        private void LoadCategoriesAsync(string root, int start, int end, bool append)
        {
            if (!string.IsNullOrWhiteSpace(root) && ZlpIOHelper.DirectoryExists(root))
            {
                if (CategoryAsyncWorker.IsBusy)
                {
                    NextSelection = root;
                    CategoryAsyncWorker.CancelAsync();
                    return;
                }
                MainGrid.FolderControlsVisible = false;
                MainGrid.Folder = root;
                if (!append)
                    MainGrid.ClearThumbs();

                List<string> dirs = new List<string>();
                foreach (ZlpDirectoryInfo dir in ZlpIOHelper.GetDirectories(root, "*"))
                {
                    dirs.Add(dir.OriginalPath);
                }
                // LibPath also lists the custom library folder as its last entry, whether or not
                // it lies beneath LibPath on disk.
                if (root == ResLibHelper.LibPath)
                    dirs.Add(ResLibHelper.CustomLibFolder);
                // This is a substring test, so the custom folder and everything beneath it show
                // the folder controls.
                if (root.Contains(ResLibHelper.CustomLibFolder))
                {
                    MainGrid.FolderControlsVisible = true;
                }
                if (dirs.Count == 0)
                {
                    CurrentCategory = null;
                    LoadImagesAsync(root);
                }

                else
                {

                    CurrentImageFolder = null;
                    CategoryBrowserHelperObject o = new CategoryBrowserHelperObject();
                    o.Thumb = null;
                    // Only the first folder's image list is read here; the completion handler
                    // reads each later folder's list before making its tile.
                    o.ImagePaths = ResLibHelper.GetImagesByPath(dirs[start], true, true);
                    o.ImageInd = 0;

                    // Aim of three previews per tile; the completion handler can raise it when a
                    // pass returns no preview.
                    o.Max = 3;
                    o.Dirs = dirs.ToArray();
                    o.DirInd = start;

                    // With paging, MaxDir is the page end; e.g. start 9 and end 18 build tiles for
                    // folders 9 to 17.
                    if (end == -1)
                        o.MaxDir = dirs.Count;
                    else
                        o.MaxDir = end;

                    CurrentCategory = root;
                    LoadNextCategory(o);
                }
            }
        }

        private void LoadCategoriesAsync(string root)
        {
            LoadCategoriesAsync(root, 0, -1, false);
        }

        /// <summary>
        /// The tile is added to the grid before its previews arrive, then the worker starts filling
        /// it. It is titled with the last path segment, and its item menu is on for folders inside
        /// the custom library but not for the custom library folder itself.
        /// </summary>
        private void LoadNextCategory(CategoryBrowserHelperObject o)
        {
            CategoryThumbnailImage ct = new CategoryThumbnailImage(o.Dirs[o.DirInd],true);
            ct.RootWindow = MainGrid.RootWindow;
            if (o.Dirs[o.DirInd].Contains(ResLibHelper.CustomLibFolder)&&o.Dirs[o.DirInd]!=ResLibHelper.CustomLibFolder)
            {
                ct.MenuEnabled = true;
            }
            o.Thumb = ct;
            var folder = o.Dirs[o.DirInd].Split('\\');
            ct.Title = folder[folder.Length - 1];
            MainGrid.AddThumb(ct);
            CategoryAsyncWorker.RunWorkerAsync(o);
        }


        /// <summary>
        /// ImageInd advances here, not in DoWork. A null Src raises Max by one while the folder has
        /// more than Max+1 files, so a later file can fill the gap. Example with two files: indices
        /// 0 and 1 add previews, the pass at index 2 returns null, 2 &gt; 4 fails, and ImageInd 3
        /// reaches Max 3, ending the tile.
        /// </summary>
        private void CategoryAsyncWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (string.IsNullOrEmpty(NextSelection) && e.Result != null)
            {
                CategoryBrowserHelperObject o = e.Result as CategoryBrowserHelperObject;
                o.ImageInd = o.ImageInd + 1;
                if (o.Src != null)
                {
                    o.Thumb.AddThumb(o.Src);
                }
                else
                {
                    if (o.ImagePaths.Length > o.Max+1)
                        o.Max = o.Max + 1;
                }
                if (o.ImageInd < o.Max)
                    CategoryAsyncWorker.RunWorkerAsync(o);
                else
                {
                    o.ImageInd = 0;
                    o.DirInd++;
                    // The next folder's image list is read and its tile started until the last
                    // folder or MaxDir is reached; then StartLoading runs.
                    if (o.DirInd < o.Dirs.Length && o.DirInd < o.MaxDir)
                    {
                        string[] paths = ResLibHelper.GetImagesByPath(o.Dirs[o.DirInd], true, true);
                        o.ImagePaths = paths;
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
                string dir = NextSelection;
                NextSelection = null;
                LoadCategoriesAsync(dir, 0, -1, false);
            }
        }

        private void CategoryAsyncWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The 40 ms sleep spaces out the preview passes. BeginInvoke queues the LazyThumb
            // creation on the UI thread without waiting for it.
            Thread.Sleep(40);
            CategoryBrowserHelperObject o = e.Argument as CategoryBrowserHelperObject;
            if (o.ImageInd < o.ImagePaths.Length)
            {
                try
                {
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
                // A folder with no images gets the empty-folder icon on its first pass only; later
                // passes past the end return a null Src.
                if (o.ImageInd == 0 && o.ImagePaths.Length == 0)
                {
                    Dispatcher.Invoke(() =>
                    {
                        o.Src = new Image() { Source = new BitmapImage(new Uri(Red.GetImagePath(Lang.Get("EmptyFolderImgName")), UriKind.RelativeOrAbsolute))};
                    });
                }
                else
                    o.Src = null;
            }
                
            e.Result = o;
        }

        /// <summary>
        /// Synchronous variant. Each subfolder containing images becomes a tile with up to three
        /// previews: the ones after the first are decoded 10 px wide, and the last is decoded 60 px
        /// wide. Folders without images are skipped, and a root without subfolders is shown as
        /// images.
        /// </summary>
        private void LoadCategories(string root)
        {
            IList<FrameworkElement> res = new List<FrameworkElement>();
            string[] strArr = GetDirectories(root);

            if (strArr.Length == 0)
            {
                LoadImagesAsync(root);
            }
            else
            {

                foreach (string str in strArr)
                {
                    string[] strArr2 = ResLibHelper.GetImagesByPath(str);
                    if (strArr2.Length != 0)
                    {
                        int imgCount = 3;

                        if (strArr2.Length < imgCount)
                            imgCount = strArr2.Length;
                        CategoryThumbnailImage ct = new CategoryThumbnailImage(str, true);

                        for (int i = 0; i < imgCount; i++)
                        {
                            try
                            {
                                var imageSrc = new BitmapImage();
                                if (i >= 1)
                                {
                                    imageSrc.BeginInit();
                                    imageSrc.UriSource = new Uri(strArr2[i]);
                                    if (i == imgCount - 1)
                                        imageSrc.DecodePixelWidth = 60;
                                    else
                                        imageSrc.DecodePixelWidth = 10;
                                    imageSrc.EndInit();
                                    imageSrc.Freeze();
                                }

                                ct.AddThumb(imageSrc);

                            }
                            catch (Exception ex)
                            {
                                log.Debug(ex.Message);
                                log.Debug(ex.StackTrace);
                            }

                        }

                        if (ct != null)
                        {
                            var st = str.Split('\\');
                            ct.Title = st[st.Length - 1];
                            res.Add(ct);
                        }
                    }
                }
                MainGrid.SetThumbs(res,false);
            }
        }

        /// <summary>
        /// Files whose names start with a dot are skipped. Each other result becomes a tile on the
        /// file's directory, titled with the file name minus its extension, with a 60 by 45
        /// preview. UTF-8 image-string files are decoded, XAML and XML files are rendered to a
        /// bitmap, and anything else is decoded 60 px wide. A preview that throws is logged, and
        /// the tile is still listed without it.
        /// </summary>
        private void LoadSearchResults(ZlpFileInfo[] searchfilepaths)
        {
            IList<FrameworkElement> res = new List<FrameworkElement>();

            foreach (ZlpFileInfo file in searchfilepaths)
            {
                if (file.Name[0]!='.')
                {
                    string path = file.OriginalPath;
                    int thumbsize = 60;
                    CategoryThumbnailImage img = new CategoryThumbnailImage(file.Directory.FullName, true);
                    try
                    {
                        if (FileImporter.GetFileTypeByPath(path) == TELVAREN.Utils.IO.FileTypes.Image_UTF8String)
                        {
                            var binarystring = FileImporter.ImportAsImageStringFile(path);
                            img.AddThumb(new Image(){Source=NImageHelper.GetBitmapImageFromString(binarystring,thumbsize)}, thumbsize, thumbsize * 0.75);
                        }
                        else if (FileImporter.GetFileTypeByPath(path) == TELVAREN.Utils.IO.FileTypes.XAML || FileImporter.GetFileTypeByPath(path) == TELVAREN.Utils.IO.FileTypes.XML)
                        {
                            var bitmapsource =
                                UIConverter.ConvertToBitmapSource(FileImporter.ImportXAML(path));

                            img.AddThumb(new Image(){Source=bitmapsource}, thumbsize, thumbsize*0.75);
                        }
                        else
                        {
                            var imageSrc = new BitmapImage();
                            imageSrc.BeginInit();
                            imageSrc.UriSource = new Uri(path);
                            imageSrc.DecodePixelWidth = thumbsize;

                            imageSrc.EndInit();
                            imageSrc.Freeze();
                            img.AddThumb(new Image(){Source=imageSrc}, thumbsize, thumbsize*0.75);
                        }
                            
                            
                            
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex.Message);
                        log.Debug(ex.StackTrace);
                    }


                    if (img != null)
                    {
                        img.Title = Path.GetFileNameWithoutExtension(file.Name);
                        res.Add(img);
                    }
                }
            }
            MainGrid.SetThumbs(res,false);
        }

        /// <summary>
        /// Returns the OriginalPath of each immediate subfolder of root.
        /// </summary>
        private string[] GetDirectories(string root)
        {
            List<string> data = new List<string>();
            ZlpDirectoryInfo[] dir = ZlpIOHelper.GetDirectories(root, "*");
            foreach (var item in dir)
            {
                data.Add(item.OriginalPath);
            }

            return data.ToArray();
        }
    }
}
