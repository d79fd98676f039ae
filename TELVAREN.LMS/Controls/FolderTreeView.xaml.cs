/*
 * Displays a folder tree as a row of columns, one bordered three-row grid per open level, each
 * column holding the subfolders of the open folder in the column before it. Init turns each root
 * path into an LMSFolder and builds the first column. BuildTree then recurses into every open
 * folder. A click closes that folder's siblings, marks its label as selected, records it in
 * LastOpenFolder and raises MediaFolderSelected. SelectFolder and DeselectAll close folders and
 * rebuild every column from RootFolders, because the tree is redrawn from each folder's IsOpen
 * state rather than updated in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using log4net;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls
{
    /// <summary>
    /// Interaction logic for FolderTreeView.xaml
    /// </summary>
    public partial class FolderTreeView : UserControl
    {
        public event MediaFolderSelectedEventHandler MediaFolderSelected;
        public event EventHandler EditStarted;

        public bool IsEditing
        {
            get
            { return EditBtn.IsSelected; }
            set
            { EditBtn.IsSelected = value; }
        }

        public IList<LMSFolder> RootFolders;
        private EmbeddedLabel SelectedLeaf;
        private ILMSFactory Factory;
        private UniformGrid LastBranch;
        public LMSFolder LastOpenFolder;

        protected static readonly ILog log = LogManager.GetLogger(typeof(FolderTreeView));

        /// <summary>
        /// Keeps at most one temporary root in RootFolders by removing the previous one before
        /// adding the new one; the tree is not redrawn until the next rebuild.
        /// </summary>
        public LMSFolder TemporaryRoot
        {
            set 
            {
                if (_TemporaryRoot != null)
                { RootFolders.Remove(_TemporaryRoot); }
                _TemporaryRoot = value; 
                RootFolders.Add(_TemporaryRoot); 
            }
        }
        private LMSFolder _TemporaryRoot;

        private bool BlockInput;        
        public FolderTreeView(IList<string> rootPaths, ILMSFactory factory)
        {
            InitializeComponent();
            Factory = factory;
            Init(rootPaths, factory);
        }

        public void Init(IList<string> rootPaths, ILMSFactory factory)
        {

            // EditStarted gets as its sender the Point that TranslatePoint returns for the edit
            // button's origin, not the control itself.
            EditBtn.Clicked += (object b, EventArgs e) => 
            {
                if (EditStarted != null)
                {
                    EditStarted(EditBtn.TranslatePoint(new Point(), null), null);
                }

            };

            RootFolders = new List<LMSFolder>();
            foreach (string path in rootPaths)
            {
                var folder = new LMSFolder(path);                
                RootFolders.Add(folder);
            }

            BuildTree(RootFolders);
        }

        private void BuildTree(LMSFolder folder)
        {
            BuildTree(new List<LMSFolder>() { folder });
        }

        /// <summary>
        /// Each call adds a new column to TreeHolder at once, so an open folder's subfolder column
        /// is appended before the remaining siblings are placed in this column; LastBranch ends up
        /// as the last column created.
        /// </summary>
        private UniformGrid BuildTree(IList<LMSFolder> folders)
        {
            var border = new Border();
            border.BorderBrush = Brushes.White;
            border.BorderThickness = new Thickness(0, 0, 1, 0);
            var panel = new UniformGrid();
            LastBranch = panel;
            border.Child = panel;
            // With Rows fixed at 3, UniformGrid adds columns as needed, so seven folders fill a 3
            // by 3 grid with two cells empty.
            panel.Rows = 3;
            panel.Margin = new Thickness(3);
            TreeHolder.Children.Add(border);
            foreach (var folder in folders)
            {
                var leaf = CreateLeaf(folder);
                panel.Children.Add(leaf);
                leaf.File = folder;
                leaf.Folder = folder;
                if (folder.IsOpen)
                {
                    BuildTree(folder.SubFolders);
                }
            }          
            return panel;

        }

        private EmbeddedLabel CreateLeaf(LMSFolder file)
        {
            var label = new EmbeddedLabel();
            label.Title = file.Name;
            label.Clicked += (object b, EventArgs e) => { HandleClicked(label); };
            // Open folders start highlighted, so a rebuilt tree shows the current open path
            // without any click.
            if (file.IsOpen)
            {
                label.IsSelected = true;
            }
            return label;
        }

        public void SelectFolder(LMSFolder folder)
        {
            // Only a root folder resets the tree: every other root is closed so that just this
            // folder's branch stays expanded.
            if (folder.Parent == null)
            {
                foreach (LMSFolder oFolder in RootFolders)
                {
                    if (folder.TopParent != oFolder)
                    { oFolder.Close(); }
                }
                TreeHolder.Children.Clear();
                BuildTree(RootFolders);
            }
        }

        /// <summary>
        /// Guarded by BlockInput like the breadcrumbs, so a click is ignored while an earlier
        /// click's Load callback is still pending.
        /// </summary>
        private void HandleClicked(object sender)
        {
            if (sender is EmbeddedLabel && !BlockInput)
            {
                BlockInput = true;
                var loadingAnim = (sender as EmbeddedLabel).LoadingAnim;
                loadingAnim.Load(() =>
                {
                    try
                    {
                        var selectedFolder = (sender as EmbeddedLabel).File as LMSFolder;
                        // Closing the parent's children collapses sibling branches before the
                        // clicked folder becomes the selected one.
                        if (selectedFolder.Parent != null)
                        { selectedFolder.Parent.CloseChildren(); }

                        if (SelectedLeaf != null)
                        { SelectedLeaf.IsSelected = false; }

                        var label = sender as EmbeddedLabel;

                        SelectedLeaf = label;
                        label.IsSelected = true;
            
                        var folder = selectedFolder;
                        LastOpenFolder = selectedFolder;
                        if (MediaFolderSelected != null)
                        {
                            // The first event argument is passed as null; only the folder is
                            // supplied.
                            MediaFolderSelected(this, new MediaFolderSelectedEventArgs(null, folder));
                        }
                        BlockInput = false;
                    }
                    catch (Exception e)
                    {
                        log.Debug(e.Message);
                        log.Debug(e.StackTrace);
                    }
                    finally
                    {
                        BlockInput = false;
                    }
                });
            }
        }

        /// <summary>
        /// Closes every root and rebuilds, leaving a single column of root folders with no
        /// highlighted leaf.
        /// </summary>
        public void DeselectAll()
        {
            foreach (LMSFolder folder in RootFolders)
            { folder.Close(); }
            TreeHolder.Children.Clear();
            BuildTree(RootFolders);
        }
    }
}
