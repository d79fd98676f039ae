/*
 * A thumbnail tile for one LMSFile that can be selected, dragged, double-clicked, renamed and
 * downloaded. Selection, dragging and title editing go through EditStarter and FolderEdit,
 * double-clicks come from DoubleClickLogic and are re-raised as Clicked, and DownloadButtonManager
 * handles the download button. File URIs are loaded synchronously, while remote images are loaded
 * on a background worker behind LoadingAnim. Either way the image is decoded into a frozen
 * BitmapImage and assigned to Thumb through the dispatcher. ImageLoaded is set after each load
 * attempt, and SaveAs waits on it before encoding the shown image to PNG.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using System.ComponentModel;
using System.Threading;
using TELVAREN.LMS.Logic;
using TELVAREN.LMS.Helper;
using TELVAREN.LMS.Controls;
using TELVAREN.LMS.Controls.Abstract;

namespace TELVAREN.LMS
{
    /** <summary>Specialized control for media import or lms media storage</summary>
     *
     *  <seealso cref="LMSImage"/>
     */
    public partial class MediaImage : UserControl,ISelectable,IDragable,IClickable,IDisposable
    {
        #region Members and Properties

        protected static readonly log4net.ILog log =
                                            log4net.LogManager.GetLogger(typeof(MediaImage));


        private DoubleClickLogic ClickLogic;
        /// <summary>
        /// Set after a load attempt returns, whether or not decoding succeeded. SaveAs polls it.
        /// </summary>
        private bool ImageLoaded = false;

        private bool _IsPlain;

        private DeselectionHandler Deselection;
        /// <summary>
        /// Pixel width used by the Path setter. SetPath(string) passes 0 instead, which decodes at
        /// full size.
        /// </summary>
        private int DecodeWidth = 300;

        private DownloadButtonManager DownloadButton;

        public event EventHandler Clicked;

        public event EventHandler KeyboardRequested;

        public bool EnableSelect
        {
            get
            {
                return EditStarter.EnableSelect;
            }
            set
            {
                EditStarter.EnableSelect = value;
            }
        }

        public LMSFile File { get; set; }

        public string Title
        {
            set
            {
                TitleText.Text = value;
            }
        }

        public string Path
        {
            set
            {
                SetPath(value, DecodeWidth);
            }
        }

        public bool ShowText
        {
            set
            {
                // A 50-pixel row shows the title, and 0 hides the row.
                if (value)
                    RowDef.Height = new GridLength(50);
                else
                    RowDef.Height = new GridLength(0);

            }

        }

        public bool DragEnabled
        {
            get
            {
                return EditStarter.DragEnabled;
            }
            set
            {
                EditStarter.DragEnabled = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return EditStarter.IsSelected;
            }
            set
            {
                EditStarter.IsSelected = value;
            }
        }

        public bool IsPlain
        {
            get
            {
                return _IsPlain;
            }
            set
            {
                // Hidden keeps the title's layout space, unlike Collapsed.
                if (value)
                {
                    Shadow.Opacity = 0.0;
                    TitleText.Visibility = Visibility.Hidden;
                }
                else
                {
                    Shadow.Opacity = 0.7;
                    TitleText.Visibility = Visibility.Visible;
                }
                _IsPlain = value;
            }
        }


        #endregion

        #region Constructors and Initialize

        public MediaImage()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Uses a decode width of 300 and a non-plain tile.
        /// </summary>
        public MediaImage(LMSFile file, FrameworkElement refPanel, int width)
            : this(file, refPanel, width, 300)
        {
        }

        public MediaImage(LMSFile file, FrameworkElement refPanel, int width, int decodewidth)
            : this(file, refPanel, width, decodewidth, false)
        {
        }

        public MediaImage(LMSFile file, FrameworkElement refPanel, int width, int decodewidth, bool isPlain)
            : this()
        {
            // A null file leaves only the XAML initialized, with no editing, click or deselection
            // wiring.
            if (file == null) return;
            EditStarter.Selectable = this;
            EditStarter.SelectionBorder = BoxBorder;
            EditStarter.FolderEdit = FolderEdit;
            EditStarter.File = file;
            FolderEdit.Title = TitleText;
            FolderEdit.ManagedElement = this;
            File = file;
            // This must come before the Path assignment below, because the Path setter decodes at
            // DecodeWidth.
            DecodeWidth = decodewidth;
            Title = file.Name;
            Width = width;
            DownloadGrid.MaxWidth = width;
            // The thumbnail is preferred over the full image when one exists.
            if (file.ThumbPath != null)
            {
                Path = file.ThumbPath;
            }
            else
            {
                Path = file.Path;
            }
            // Plain tiles get neither the download button nor double-click handling.
            if (!isPlain)
            {
                DownloadButton = new DownloadButtonManager(DownloadBtn, ProgressText, DownloadGrid, File);
                ClickLogic = new DoubleClickLogic(this);
                ClickLogic.Selectable = this;
                ClickLogic.LoadingIndicator = LoadingAnim;
                ClickLogic.DoubleClick += new EventHandler(ClickLogic_DoubleClick);
            }
            FolderEdit.KeyboardRequested += new EventHandler(FolderEdit_KeyboardRequested);
            Deselection = new DeselectionHandler(this, refPanel, this);
            IsPlain = isPlain;
        }
        #endregion

        #region Event handling

        private void FolderEdit_KeyboardRequested(object sender, EventArgs e)
        {
            if(KeyboardRequested != null)
            {
                KeyboardRequested(this, null);
            }
        }

        /// <summary>
        /// Double-clicks while the title editor is open raise nothing.
        /// </summary>
        private void ClickLogic_DoubleClick(object sender, EventArgs e)
        {
            if (FolderEdit.IsClosed && Clicked != null)
            {
                Clicked(this, null);
            }
        }

        #endregion

        public void SetPath(string path)
        {
            SetPath(path, 0);
        }

        /// <summary>
        /// Decodes synchronously on the calling thread. Exceptions are logged, and Thumb keeps its
        /// previous source.
        /// </summary>
        private void LoadImage(string path, int decodewidth)
        {
            try
            {
                Uri image_uri = new Uri(path);
                BitmapImage bi = null;
                // The extension match is exact and case-sensitive, so only a lowercase .cnp goes
                // through the import conversion.
                if (System.IO.Path.GetExtension(path) == ".cnp")
                {
                    bi = ConvertHelper.GetBitmapImageFromString(ImportHelper.ImportAsImageStringFile(path), decodewidth);
                }
                else
                {
                    bi = new BitmapImage();
                    bi.BeginInit();
                    if (image_uri.IsFile)
                    {
                        bi.UriSource = image_uri;
                    }
                    else
                    {
                        bi.StreamSource = DownloadImage(image_uri);
                    }
                    // OnLoad reads the whole source during EndInit, so the downloaded stream is
                    // not needed afterwards.
                    bi.CacheOption = BitmapCacheOption.OnLoad;

                    if (decodewidth > 0)
                    {
                        bi.DecodePixelWidth = decodewidth;
                    }
                    bi.EndInit();
                    // Freezing lets an image built on a worker thread, as in the async case, be
                    // used by Thumb on the UI thread.
                    bi.Freeze();
                }

                // The assignment is queued at Background priority, so it runs after
                // higher-priority dispatcher work such as layout and input.
                Thumb.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Thumb.Source = bi;
                        Thumb.CacheMode = new BitmapCache();
                    }
                    catch (Exception) { }
                }), DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
        }

        public void SaveAs(string dir)
        {
            SaveAs(dir, null);
        }

        /// <summary>
        /// A worker polls ImageLoaded every 500 ms, then writes on the UI thread, which owns
        /// Thumb.Source.
        /// </summary>
        public void SaveAs(string dir,string filename)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(delegate(object sender, DoWorkEventArgs e)
            {
                while(!ImageLoaded)
                {
                    Thread.Sleep(500);
                }
                Dispatcher.Invoke(new Action(() =>{
                    // A null name becomes File.Name plus ".png". A name whose extension lacks
                    // "png", such as photo.jpg or photo, becomes photo.png, and
                    // GetFileNameWithoutExtension also drops any directory part. FileMode.Create
                    // overwrites an existing file.
                    if(filename == null)
                    {
                        filename = File.Name + ".png";
                    }
                    if (!System.IO.Path.GetExtension(filename).Contains("png"))
                    {
                        filename = System.IO.Path.GetFileNameWithoutExtension(filename) + ".png";
                    }
                    BitmapImage image = (Thumb.Source as BitmapImage);
                    using (FileStream stream = new FileStream(dir + "/" + filename, FileMode.Create))
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(image));
                        encoder.Save(stream);
                    }
                }));             
            });
            worker.RunWorkerAsync();
        
        }

        public void SetPath(string path, int decodewidth)
        {
            bool async = false;
            // new Uri throws on a relative path, so the path must be absolute. Non-file URIs load
            // in the background.
            if (!new Uri(path).IsFile)
            {
                async = true;
            }
            LoadImage(path, decodewidth, async);
        }

       public void LoadImage(string path, int decodewidth, Boolean async) {
            if (! async)
            {
                LoadImage(path, decodewidth);
                ImageLoaded = true;
            }
            else
            {
                // With onUI false the load runs on the worker thread, so the completion sets
                // ImageLoaded after decoding has returned.
                LoadingAnim.Load(
                    new Action(() => LoadImage(path, decodewidth)),
                    new Action(() => ImageLoaded = true), false);
            }
        }

        /// <summary>
        /// Buffers the whole response into a MemoryStream rewound to 0, so it can be read after the
        /// network stream closes. It returns null on any failure, which makes the decode in
        /// LoadImage fail and be logged.
        /// </summary>
        public Stream DownloadImage(Uri uri)
        {
            try
            {
            WebRequest request = WebRequest.Create(uri);
            WebResponse response = request.GetResponse();

                using (Stream stream = response.GetResponseStream())
                {
                    MemoryStream copy = new MemoryStream();
                    stream.CopyTo(copy);
                    copy.Position = 0;
                    return copy;
                }
            }
            catch(Exception ex)
            {
                log.Debug(ex.Message);
                log.Debug(ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Detaches events and disposes the helper objects, then clears File last.
        /// </summary>
        public void Dispose()
        {
            FolderEdit.KeyboardRequested -= FolderEdit_KeyboardRequested;
            if(ClickLogic != null)
            {
                ClickLogic.DoubleClick -= ClickLogic_DoubleClick;
                ClickLogic.Dispose();
            }
            EditStarter.Dispose();
            FolderEdit.Dispose();
            Deselection.Dispose();
            LoadingAnim.Dispose();
            if (DownloadButton != null)
            {
                DownloadButton.Dispose();
            }
            File = null;
        }

        public Rect GetBounds(FrameworkElement e)
        {
            return ElementHelper.GetBounds(this, e);
        }
    }
}
