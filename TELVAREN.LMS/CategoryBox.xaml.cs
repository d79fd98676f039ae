/*
 * A folder tile that wires an EditStarter, a FolderEdit panel, a DoubleClickLogic and a
 * DeselectionHandler to one folder. It then fills a thumbnail grid with up to two media picked at
 * random from that folder. If the constructor gets a null argument, it returns right after
 * InitializeComponent and the tile stays unwired. Thumbnails load on a BackgroundWorker thread.
 * Each MediaImage is created back on the UI dispatcher at ApplicationIdle priority. IsDisposed is
 * checked at each stage, so once Dispose has unhooked handlers and disposed children, no further
 * thumbnails are added. Selection, drag and select-enabling state are forwarded to EditStarter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TELVAREN.LMS.Controls;
using System.Windows.Resources;
using TELVAREN.LMS.Controls.Abstract;
using TELVAREN.LMS.Logic;
using TELVAREN.LMS.Helper;
using System.ComponentModel;
using System.IO;

namespace TELVAREN.LMS
{
    /// <summary>
    /// Interaction logic for CategoryBox.xaml
    /// </summary>
    public partial class CategoryBox : ISelectable, IDropTarget, IDragable, IClickable, IDisposable
    {

        #region Consts (1)

        /// <summary>
        /// Copied from folder.Path. LoadTileThumbs parses this path directly when it exists on
        /// disk.
        /// </summary>
        public string SourcePath;
        #endregion Consts

        #region Fields (5)

        /// <summary>
        /// Set by Dispose and read on the worker thread and inside dispatcher callbacks, so that
        /// pending thumbnail work can stop.
        /// </summary>
        private bool IsDisposed = false;

        public ILMSFactory Factory;

        private DoubleClickLogic ClickLogic;

        private DeselectionHandler Deselecation;

        #endregion Fields

        #region Properties (7)


        /// <summary>
        /// EditStarter keeps this flag. The tile only forwards it, and DoubleClickLogic reads it
        /// through ISelectable before it selects the tile.
        /// </summary>
        public Boolean EnableSelect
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



        #endregion Properties

        #region Methods (15)

        // Events (3) 

        public event EventHandler Clicked;
        /// <summary>
        /// Re-raised from FolderEdit.SubFolderCreated with FolderEdit's original sender and
        /// arguments.
        /// </summary>
        public event EventHandler SubCreated;
        /// <summary>
        /// Re-raised from FolderEdit.KeyboardRequested, but with this tile as the sender and no
        /// arguments.
        /// </summary>
        public event EventHandler KeyboardRequested;

        // Public Methods (3) 

        /// <summary>
        /// Constructor of the CategoryBox.
        /// 
        /// The Category box shows 2 thumbnails (from the materials inside it)
        /// 
        /// </summary>
        public CategoryBox(LMSFolder folder, FrameworkElement refPanel, ILMSFactory factory, int width, int height)
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            if(folder == null || refPanel == null || factory == null) {
                // With any null argument the tile keeps only its XAML content: no handlers, no
                // folder and no thumbnail loading.
                return;
            }

            // EditStarter gets the selection border, the edit panel and the folder. FolderEdit
            // gets the title label's text and this tile as the element it manages.
            EditStarter.Selectable = this;
            EditStarter.SelectionBorder = BoxBorder;

            EditStarter.FolderEdit = FolderEdit;
            EditStarter.File = folder;
            FolderEdit.Title = this.TitleLabel.TitleText;
            FolderEdit.ManagedElement = this;

            this.Factory = factory;

            ClickLogic = new DoubleClickLogic(this);
            ClickLogic.Selectable = this;
            ClickLogic.LoadingIndicator = LoadingAnim;
            // A double-click reaches Clicked through doubleclick_DoubleClick. A single click,
            // through the Selectable set above, only brings the tile to the front and selects it.
            ClickLogic.DoubleClick += new EventHandler(doubleclick_DoubleClick);

            FolderEdit.KeyboardRequested += new EventHandler(FolderEdit_KeyboardRequested);
            FolderEdit.SubFolderCreated += new EventHandler(FolderEdit_SubFolderCreated);

            Deselecation = new DeselectionHandler(this, refPanel, this);

            SourcePath = folder.Path;
            Folder = folder;
            TitleLabel.Title = folder.Name;
            TitleLabel.Width = width;

            // Enabled only after EditStarter has all of its parts.
            EnableSelect = true;

            // The constructor returns before any thumbnail is loaded; the worker skips loading if
            // the tile is already disposed by then.
            var worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(
                delegate(object o, DoWorkEventArgs e)
                {
                    if (!IsDisposed)
                    {
                        LoadTileThumbs();
                    }
                });

            worker.RunWorkerAsync();
        }

        private void FolderEdit_SubFolderCreated(object sender, EventArgs e)
        {
            if (SubCreated != null)
            {
                SubCreated(sender, e);
            }
        }

        private void FolderEdit_KeyboardRequested(object sender, EventArgs e)
        {
            if (KeyboardRequested != null)
            {
                KeyboardRequested(this, null);
            }
        }

        private void doubleclick_DoubleClick(object sender, EventArgs e)
        {
            // A double-click opens the folder only while the edit panel is closed, so
            // double-clicks inside an open editor do not raise Clicked.
            if (FolderEdit.IsClosed && Clicked != null)
            {
                Clicked(this, null);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Media come from parsing SourcePath with an image filter when
        /// that directory exists. Otherwise they come from all children of Folder.
        /// </summary>
        private void LoadTileThumbs()
        {
            if (IsDisposed) { return; }

            IList<LMSFile> media = new List<LMSFile>();
            
            //Temp solution qq
            if (Directory.Exists(SourcePath))
            {
                media = LMSFolderParser.ParseDirectory(SourcePath, "*", Factory,
                    FileType.Image, 2);
            }
            else
            {
                Folder.GetAllChildren(media);
            }

            // Up to two thumbnails are picked without repeats, because each chosen entry is
            // removed. With 5 media the first index comes from 0..4; after RemoveAt, the second
            // comes from 0..3. With one medium only one thumbnail is shown, and with none the grid
            // stays empty.
            Random r = new Random();
            for(int i = 0; i < 2; i++) {
                if (media.Count != 0 && !IsDisposed)
                {
                    int index = r.Next(media.Count);
                    // The chosen item is copied into a local first, because the callback runs
                    // later, after RemoveAt has changed the list.
                    var capture = media[index];
                    // MediaImage is a UI element, so it is built on the dispatcher thread.
                    // ApplicationIdle priority defers it until other UI work is done.
                    this.Dispatcher.BeginInvoke(new Action(
                        delegate()
                        {
                            if (IsDisposed) { return; }

                            MediaImage mi = new MediaImage(capture, null, 100, 60, true);
                            mi.EnableSelect = false;
                            mi.Height = 100;
                            mi.Margin = new Thickness(0, 5, 5, 0);
                            if (!IsDisposed)
                            {
                                ThumbGrid.Children.Add(mi);
                            }
                            else
                            {
                                mi.Dispose();
                            }
                        }),
                        System.Windows.Threading.DispatcherPriority.ApplicationIdle);

                    media.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Releases the handlers and thumbnails of the Category.
        /// </summary>
        public void Dispose()
        {
            // Set first so that worker code and queued dispatcher callbacks see the tile as
            // disposed and add nothing more.
            IsDisposed = true;
            // Handlers are removed with new delegate instances; this works because delegates with
            // the same target and method are equal.
            ClickLogic.DoubleClick -= new EventHandler(doubleclick_DoubleClick);
            FolderEdit.KeyboardRequested -= new EventHandler(FolderEdit_KeyboardRequested);
            FolderEdit.SubFolderCreated -= new EventHandler(FolderEdit_SubFolderCreated);
            Deselecation.Dispose();
            EditStarter.Dispose();
            ClickLogic.Dispose();
            TitleLabel.Dispose();

            LoadingAnim.Dispose();

            // Disposes the MediaImage thumbnails and any other disposable children that were added
            // to the grid.
            foreach (UIElement child in ThumbGrid.Children)
            {
                if (child is IDisposable)
                {
                    (child as IDisposable).Dispose();
                }
            }

            Factory = null;
            Folder = null;
        }

        public LMSFolder Folder { get; set; }
        /// <summary>
        /// Exposes the folder through the LMSFile-typed File member; it is null after Dispose.
        /// </summary>
        public LMSFile File { get { return Folder; } }

        /// <summary>
        /// Bounds of this tile relative to the element e, computed by ElementHelper.
        /// </summary>
        public Rect GetBounds(FrameworkElement e)
        {
            return ElementHelper.GetBounds(this, e);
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

        #endregion Methods
    }
}
