/*
 * Builds a TreeView of a folder and all its sub folders by recursion, one item per folder with a
 * TreeViewFolder header.
 */
using System.IO;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Dialogs;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Shows a folder and its sub folders in a TreeView
    /// </summary>
    public static class DirectoryVisualizer
    {
        public static void FillTree(TreeView tree, string root)
        {
            // Cleared first, so a missing root leaves the tree empty instead of showing the
            // previous folder.
            tree.Items.Clear();
            if (Directory.Exists(root))
            {
                tree.Items.Add(CreateItem(root));
            }
        }

        private static TreeViewItem CreateItem(string folder)
        {
            TreeViewItem item = new TreeViewItem();
            item.Header = new TreeViewFolder(folder);
            foreach (string dir in Directory.GetDirectories(folder))
            {
                // Folders whose name starts with a dot are skipped together with everything below
                // them.
                if (!Path.GetFileName(dir).StartsWith("."))
                {
                    item.Items.Add(CreateItem(dir));
                }
            }
            return item;
        }
    }
}
