/*
 * A folder entry that shows the last segment of the given path as its title and keeps the full
 * path in Folder; a path that ends in a separator gives an empty title.
 */
namespace TELVAREN.WPF.Controls.Dialogs
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for treeviewfolder.xaml
    /// </summary>
    public partial class TreeViewFolder : UserControl
    {
        public TreeViewFolder(string folder)
        {
            InitializeComponent();

            this.TitleBlock.Text = Path.GetFileName(folder);
            this.Folder = folder;
        }

        public string Folder { get; set; }
    }
}
