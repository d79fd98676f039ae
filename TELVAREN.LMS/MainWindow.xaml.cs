/*
 * Builds the library window: a folder tree over RootPath and UserLib, breadcrumbs, a panel of
 * tiles for the open folder, and a web search for images and videos. Tree, breadcrumbs and folder
 * tiles all lead to OpenFolder, which records CurrentFolder and rebuilds the tiles. Edits and drag
 * moves come back through Refresh, which reopens the nearest folder that still exists. A search
 * runs on a BackgroundWorker, replaces the tiles with its results and clears CurrentFolder. Tiles
 * and the edit panel can open the on-screen keyboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using TELVAREN.LMS.Controls;
using TELVAREN.LMS.Helper;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS
{
    /// <summary>
    /// The library window: folder tree, breadcrumbs, the tiles of the open folder and the image/video search.
    /// </summary>
    public partial class MainWindow : Window
    {
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MainWindow));

        private ILMSFactory Factory = new LMSFactory();
        private FolderTreeView Tree;
        private DragDropLogic DragLogic;
        private LMSFolder CurrentFolder;
        private FolderEditPanel TreeEdit;

        public MainWindow()
        {
            InitializeComponent();

            // The user library is created first so that root always exists; RootPath is used only
            // if it is present.
            Directory.CreateDirectory(Global.Instance.UserLib);
            var roots = new List<string>();
            foreach (string path in new[] { Global.Instance.RootPath, Global.Instance.UserLib })
            {
                if (Directory.Exists(path))
                {
                    roots.Add(path);
                }
            }
            Tree = new FolderTreeView(roots, Factory);
            TreeHost.Content = Tree;
            Tree.MediaFolderSelected += (s, e) => OpenFolder(e.Folder);
            Tree.EditStarted += Tree_EditStarted;
            Crumbs.CrumbSelected += (s, e) => OpenFolder(s as LMSFolder);
            // Starts with no folder selected in the breadcrumbs.
            Crumbs.SelectFolder(null);

            DragLogic = new DragDropLogic(this, DragLayer);
            // A drag move reopens the current folder, so its tiles show the updated children.
            DragLogic.FileMoved += (s, e) => Refresh();

            SearchBox.Watermark = "Search images and videos";
        }

        private void OpenFolder(LMSFolder folder)
        {
            if (folder.Parent != null)
            {
                // CloseChildren also closes this folder, so IsOpen is set only after it, leaving
                // one open folder per level.
                folder.Parent.CloseChildren();
            }
            folder.IsOpen = true;
            Tree.LastOpenFolder = folder;
            // The tree gets the root of the branch, while the breadcrumbs get the folder itself.
            Tree.SelectFolder(folder.TopParent);
            Crumbs.SelectFolder(folder);
            SearchIndicator.Hide();
            CurrentFolder = folder;
            ClearTiles();
            // The first open reads the directory, and later opens reuse the cached children.
            foreach (LMSFile file in folder)
            {
                AddTile(file);
            }
        }

        private void Refresh()
        {
            if (CurrentFolder != null)
            {
                var folder = CurrentFolder;
                // A rename, move or delete may have removed the current path, so this climbs to
                // the nearest existing ancestor. It stops at a root even if that root is missing.
                while (folder.Parent != null && !Directory.Exists(folder.Path))
                {
                    folder = folder.Parent;
                }
                OpenFolder(folder);
            }
        }

        private void AddTile(LMSFile file)
        {
            if (file is LMSFolder)
            {
                var box = new CategoryBox(file as LMSFolder, ContentPanel, Factory, 160, 140);
                box.Width = 170;
                box.Margin = new Thickness(5);
                box.Clicked += (s, e) => OpenFolder(box.Folder);
                box.KeyboardRequested += Keyboard_Requested;
                // Refresh is queued with BeginInvoke so the tiles are not cleared and disposed
                // while their own event is still being handled.
                box.FolderEdit.Edited += (s, e) => Dispatcher.BeginInvoke(new Action(Refresh));
                ContentPanel.Children.Add(box);
            }
            else
            {
                var image = new MediaImage(file, ContentPanel, 160);
                image.Margin = new Thickness(5);
                image.Clicked += (s, e) => OpenFile(image.File);
                image.KeyboardRequested += Keyboard_Requested;
                image.FolderEdit.Edited += (s, e) => Dispatcher.BeginInvoke(new Action(Refresh));
                ContentPanel.Children.Add(image);
            }
        }

        private void ClearTiles()
        {
            // Disposable tiles are disposed before they are removed.
            foreach (UIElement child in ContentPanel.Children)
            {
                if (child is IDisposable)
                {
                    (child as IDisposable).Dispose();
                }
            }
            ContentPanel.Children.Clear();
        }

        private void OpenFile(LMSFile file)
        {
            string target = file.Path;
            if (file is LMSOnlineVideo)
            {
                // An online video opens its cached copy if there is one, otherwise its url.
                target = (file as LMSOnlineVideo).LocalPath ?? (file as LMSOnlineVideo).VideoUrl;
            }
            try
            {
                Process.Start(target);
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
            }
        }

        private void Tree_EditStarted(object sender, EventArgs e)
        {
            // The tree's edit button toggles: an open panel is closed; otherwise the previous
            // panel is disposed and a new one opens on the last opened folder.
            if (TreeEdit != null && !TreeEdit.IsClosed)
            {
                TreeEdit.Close(false, false);
            }
            else if (Tree.LastOpenFolder != null)
            {
                if (TreeEdit != null)
                {
                    TreeEdit.Dispose();
                }
                TreeEdit = new FolderEditPanel();
                TreeEdit.Width = 250;
                TreeEdit.ManagedElement = TreeEdit;
                TreeEdit.Edited += (s, a) => Dispatcher.BeginInvoke(new Action(Refresh));
                TreeEdit.KeyboardRequested += Keyboard_Requested;
                TreeEditHost.Child = TreeEdit;
                TreeEdit.Open(Tree.LastOpenFolder, false);
            }
        }

        private void Keyboard_Requested(object sender, EventArgs e)
        {
            try
            {
                // A failure to start the on-screen keyboard is only logged.
                Process.Start("osk.exe");
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message);
            }
        }

        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            string word = SearchBox.Text;
            // Set on the worker thread and read in RunWorkerCompleted, which runs after DoWork has
            // ended.
            IList<LMSFile> found = null;
            SearchIndicator.SetText("Searching for \"" + word + "\"...");
            SearchIndicator.Show();
            var worker = new BackgroundWorker();
            worker.DoWork += (s, args) =>
            {
                // Both searches run on the worker thread, off the UI thread.
                found = ListHelper.Combine(GoogleSearch.Search(word, 20, Factory), YoutubeSearch.Search(word, 20, Factory));
            };
            worker.RunWorkerCompleted += (s, args) =>
            {
                // Results belong to no folder, so CurrentFolder is cleared and a later Refresh
                // does nothing.
                CurrentFolder = null;
                Crumbs.SelectFolder(null);
                ClearTiles();
                // After an error found is still null, so Error is checked before found.Count is
                // read.
                if (args.Error != null || found.Count == 0)
                {
                    SearchIndicator.SetText("Nothing found for \"" + word + "\".");
                    return;
                }
                SearchIndicator.Hide();
                foreach (LMSFile file in found)
                {
                    AddTile(file);
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
