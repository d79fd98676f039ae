/*
 * Lists the subfolders of a relative "lib" directory as a tree, shows the image, video and XAML
 * files of the selected folder as thumbnails, and inserts a dragged thumbnail onto the canvas. The
 * four drop-target properties all hook the same DropImage handler, which places items only while
 * QUATELORCanvas is set. Thumbnails are created unloaded when a folder is selected, and
 * DisplayThumbnails then loads them three at a time. It runs once on selection and again on each
 * scroll that adds up to at least three units, advancing UpdatedIndex each time.
 */
using TELVAREN.QUATELOR.ScratchPad.Composition;
using TELVAREN.QUATELOR.ScratchPad.DropLayer;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Helpers;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TELVAREN.QUATELOR.ScratchPad.Toolbars
{
    /// <summary>
    /// Interaction logic for ResourceLibrary.xaml
    /// </summary>
    public partial class ResourceLibrary : UserControl
    {
        private INCanvas _QUATELORCanvas;
        private InkLayer _InkOverlay;
        private InkLayer _InkReco;
        private ShapeLayer _ShapeOverlay;

        /// <summary>
        /// Header panel highlighted by the previous selection, kept so the next selection can make
        /// it transparent again.
        /// </summary>
        private Panel LastTreeViewItemHeader = null;
        /// <summary>
        /// Vertical scroll summed since the last thumbnail load; set back to zero once its size
        /// reaches 3.
        /// </summary>
        private double ScrollHeight = 0;
        /// <summary>
        /// Index in ContentViewer of the next thumbnail to load. It is reset to 0 on a folder
        /// change and advanced by 3 per DisplayThumbnails call, so it can pass the child count.
        /// </summary>
        private int UpdatedIndex = 0;

        public INCanvas QUATELORCanvas
        {
            get { return _QUATELORCanvas; }
            set
            {
                // Unhooking the previous grid stops drops on it from still reaching DropImage, and
                // stops the handler being added twice when the same canvas is assigned again.
                if (_QUATELORCanvas != null)
                    _QUATELORCanvas.BaseGrid.Drop -= DropImage;

                _QUATELORCanvas = value;
                _QUATELORCanvas.BaseGrid.AllowDrop = true;
                _QUATELORCanvas.BaseGrid.Drop += DropImage;
            }
        }

        public InkLayer InkOverlay
        {
            get { return _InkOverlay; }
            set
            {
                if (_InkOverlay != null)
                    _InkOverlay.Drop -= DropImage;

                _InkOverlay = value;
                _InkOverlay.AllowDrop = true;
                _InkOverlay.Drop += DropImage;
            }
        }

        public InkLayer InkReco
        {
            get { return _InkReco; }
            set
            {
                if (_InkReco != null)
                    _InkReco.Drop -= DropImage;

                _InkReco = value;
                _InkReco.AllowDrop = true;
                _InkReco.Drop += DropImage;
            }
        }

        public ShapeLayer ShapeOverlay
        {
            get { return _ShapeOverlay; }
            set
            {
                if (_ShapeOverlay != null)
                    _ShapeOverlay.Drop -= DropImage;

                _ShapeOverlay = value;
                _ShapeOverlay.AllowDrop = true;
                _ShapeOverlay.Drop += DropImage;
            }
        }

        private void DropImage(object sender, DragEventArgs e)
        {
            // Only drags carrying a BrowseFolderImageThumb are handled; any other drag data gives
            // null and the drop is ignored.
            var o = e.Data.GetData(typeof(Widgets.Controls.BrowseFolderImageThumb));

            if (o == null)
                return;

            var item = o as Widgets.Controls.BrowseFolderImageThumb;

            FileTypes fileType = FileImporter.GetFileTypeByPath(item.Path);

            if (fileType == FileTypes.IMAGE || fileType == FileTypes.XAML)
            {
                Image insert = null;

                if (fileType == FileTypes.IMAGE)
                {
                    insert = FileImporter.ImportImage(item.Path) as Image;
                    // Freezing makes the WPF image source unmodifiable, which lets it be shared
                    // and rendered without change tracking.
                    insert.Source.Freeze();
                }
                else if (fileType == FileTypes.XAML)
                {
                    insert = FileImporter.ImportXAML(item.Path, true) as Image;
                }

                if (QUATELORCanvas != null)
                {
                    var p = e.GetPosition(QUATELORCanvas.BaseGrid);
                    // Offsetting by half the size centres the image on the drop point: a 200x100
                    // image dropped at (400,300) is placed at (300,250).
                    TransformHelper.Transform(insert, p.X - insert.Width / 2, p.Y - insert.Height / 2);
                    QUATELORCanvas.Add(insert);
                }

            }
            else if (fileType == FileTypes.VIDEO)
            {
                var video = new NVideo(item.Path, (MetaDataInfo)null);

                if (QUATELORCanvas != null)
                {
                    // Unlike images, the video gets the raw drop point with no centring offset.
                    TransformHelper.Transform(video, e.GetPosition(QUATELORCanvas.BaseGrid).X, e.GetPosition(QUATELORCanvas.BaseGrid).Y);
                    QUATELORCanvas.Add(video);
                }
            }
        }

        public ResourceLibrary()
        {
            InitializeComponent();

            // Relative path, resolved against the process working directory; if the folder is
            // absent, no tree is built and no scroll or mouse handlers are attached.
            var path = @"lib";

            //Create root item
            if (Directory.Exists(path))
            {
                var root = new TreeViewItem();
                root.Style = (Style)this.Resources["styleTreeView"];
                root.Header = "Resources";
                FolderBrowser.Items.Add(root);

                Browse(path, root);
                DirViewer.ScrollChanged += DirViewer_ScrollChanged;
                DirViewer.MouseDown += DirViewer_MouseDown;
            }
        }

        private void DirViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it bubbling to the controls that contain the scroll
            // viewer.
            e.Handled = true;
        }

        private void DirViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Changes are summed so small scroll steps add up: steps of 1.5 and then 2 reach 3.5,
            // which triggers a load and resets the sum.
            ScrollHeight += e.VerticalChange;

            //to minimize the number of updates
            if (ScrollHeight >= 3 || ScrollHeight <= -3)
            {
                ScrollHeight = 0;
                DisplayThumbnails();
            }
        }

        /// <summary>
        /// Walks the folder tree recursively, adding each subfolder as a child item and then
        /// descending into it, so the whole tree is built eagerly when the control is constructed.
        /// </summary>
        public void Browse(string rdir, TreeViewItem item)
        {
            var dirs = Directory.GetDirectories(rdir);
            foreach (var dir in dirs)
            {
                var folder = new Widgets.Controls.TreeViewBrowseFolderItem(dir);
                folder.Style = (Style)this.Resources["styleTreeView"];
                item.Items.Add(folder);

                if ((File.GetAttributes(dir) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    Browse(dir, folder);
                }
            }
        }

        private void FolderBrowser_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue as Widgets.Controls.TreeViewBrowseFolderItem;

            //color the selected item
            if (item != null && item.Header != null && item.Header is Panel)
            {
                (item.Header as Panel).Background = new SolidColorBrush(Color.FromArgb(100, 255, 255, 255));

                if (LastTreeViewItemHeader != null)
                    LastTreeViewItemHeader.Background = Brushes.Transparent;

                LastTreeViewItemHeader = item.Header as Panel;
            }
            
            //toggle files for viewing
            if (item != null && item.Header is StackPanel &&  Directory.Exists(item.FolderPath))
            {
                // Only files directly in the folder are listed; subfolders are handled by their
                // own tree items.
                var files = Directory.GetFiles(item.FolderPath);

                if (files != null)
                {
                    ContentViewer.Children.Clear();

                    foreach (var file in files)
                    {
                        var fileType = FileImporter.GetFileTypeByPath(file);
                        // Folder paths come from the relative "lib" walk, so prefixing the working
                        // directory turns each file path into an absolute path for the thumbnail.
                        var filePath = Directory.GetCurrentDirectory() + "\\" + file;

                        if (fileType == FileTypes.IMAGE ||
                            fileType == FileTypes.VIDEO ||
                            fileType == FileTypes.XAML)
                        {
                            var item2 = new Widgets.Controls.BrowseFolderImageThumb(filePath);

                            ContentViewer.Children.Add(item2);
                        }

                    }

                    //reset UI
                    DirViewer.ScrollToTop();
                    // Restarts loading at the first thumbnail of the newly listed folder.
                    UpdatedIndex = 0;
                    DisplayThumbnails();
                }
            }
        }

        private void DisplayThumbnails()
        {
            // The bound stops at the child count, so the last batch can be short: with 7
            // thumbnails, calls load 0-2, then 3-5, then only 6, and later calls load nothing.
            for (int i = UpdatedIndex; i < UpdatedIndex + 3 && ContentViewer.Children.Count > (i); i++)
            {
                (ContentViewer.Children[i] as Widgets.Controls.BrowseFolderImageThumb).LoadThumbnail();
            }
            UpdatedIndex += 3;
        }
    }
}
