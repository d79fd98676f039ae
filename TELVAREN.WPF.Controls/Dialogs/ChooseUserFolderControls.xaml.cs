/*
 * Shows a folder tree filled from a starting folder and exposes the folder the user selected. The
 * constructor fills the tree and expands the first root item, and Folder reads the selection back
 * from that tree.
 */
using TELVAREN.WPF.Controls.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace TELVAREN.WPF.Controls.Dialogs
{
    public partial class ChooseUserFolderControls : UserControl
    {
        public string Folder
        {
            get
            {
                try
                {
                    // The selection must be a TreeViewItem whose Header is a TreeViewFolder.
                    return (((FolderTree.SelectedItem as TreeViewItem).Header as TreeViewFolder).Folder);
                }
                catch (Exception)
                {
                    
                }
                // No selection, or a header of any other type, makes the casts fail, and the
                // getter returns null.
                return null;
            }
        }
        
        public ChooseUserFolderControls(string folder)
        {
            InitializeComponent();
            DirectoryVisualizer.FillTree(this.FolderTree, folder);

            // Only the first root is expanded, so its child folders are visible right away.
            if (FolderTree != null && FolderTree.Items.Count > 0)
            {
                (FolderTree.Items[0] as TreeViewItem).IsExpanded = true;
            }
        }

        
    }
}
