using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TELVAREN.QUATELOR.ScratchPad.Widgets.Controls
{
    /// <summary>
    /// A TreeViewItem that represents a Folder.
    /// </summary>
    public class TreeViewBrowseFolderItem : TreeViewItem
    {
        private string _FolderPath;
        /// <summary>
        /// The Path of where the folder is in Storage.
        /// </summary>
        public string FolderPath
        {
            get { return _FolderPath; }
        }

        /// <summary>
        /// Creates a new instance of TreeViewBrowseFolderItem.
        /// </summary>
        /// <param name="folder">The folder path.</param>
        public TreeViewBrowseFolderItem(string folder)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            // folder must not be null, or the Split below throws.
            _FolderPath = folder;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            // Relative pack URI to a resource in the named assembly. That assembly must be
            // loadable at run time, or the image fails to load.
            bi.UriSource = new Uri("/TELVAREN.IntelliSpace.Res;component/Images/folder.png", UriKind.Relative);
            bi.EndInit();
            Image img = new Image() { Source = bi };
            img.Height = 15;
            // Header shows only the last backslash segment. "C:\Docs\Photos" shows "Photos", and a
            // trailing backslash gives an empty label.
            string[] split = folder.Split('\\');
            sp.Children.Add(img);
            sp.Children.Add(new Label() { Content = split[split.Length - 1] });
            Header = sp;
            Margin = new System.Windows.Thickness(-15, 0, 0, 0);
        }
    }
}
