/*
 * Shows a breadcrumb trail for a folder hierarchy, from the top parent of the selected folder down
 * through each nested folder that is open. SelectFolder rebuilds the whole trail each time: it
 * detaches and disposes the old labels, then walks the tree recursively to add one label per open
 * folder. Clicking a crumb closes that folder's children and raises CrumbSelected with the folder
 * as sender. A BlockInput flag stops a second click from starting while the first is still being
 * handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELVAREN.LMS.Logic;

namespace TELVAREN.LMS.Controls
{
    /// <summary>
    /// Interaction logic for BreadCrumbs.xaml
    /// </summary>
    public partial class BreadCrumbs : UserControl
    {
        public event EventHandler CrumbSelected;      
        /// <summary>
        /// Set when a click starts handling and cleared only inside the Load callback, so further
        /// clicks are ignored until that callback finishes.
        /// </summary>
        private bool BlockInput;
        
        public UIElementCollection CrumbCol { get { return CrumbPanel.Children; } }

        public BreadCrumbs()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Depth-first walk: every open child folder gets its own crumb right after its parent, so
        /// with two open siblings both branches appear in order.
        /// </summary>
        private void SetFolderRecursive(LMSFolder folder)
        {
            AddNewBreadCrumb(folder);
            foreach (var file in folder)
            {
                if (file is LMSFolder && (file as LMSFolder).IsOpen)
                { SetFolderRecursive(file as LMSFolder); }
            }
        }

        public void SelectFolder(LMSFolder folder)
        {
            // A null folder hides the whole control instead of leaving an empty trail.
            if (folder == null)
            { this.Visibility = Visibility.Collapsed; return; }

            this.Visibility = Visibility.Visible;
            // Old labels are unhooked and disposed before Clear so that removed crumbs no longer
            // call crumb_Clicked.
            foreach (var label in CrumbPanel.Children)
            {
                if (label is EmbeddedLabel)
                {
                    (label as EmbeddedLabel).Clicked -= crumb_Clicked;
                    (label as EmbeddedLabel).Dispose();
                }
            }
            CrumbPanel.Children.Clear();
            // The trail always starts at the root of the selected folder's tree, not at the folder
            // itself.
            folder = folder.TopParent;
            SetFolderRecursive(folder);
        }

        private void AddNewBreadCrumb(LMSFolder folder)
        {
            var label = new EmbeddedLabel();
            label.TitleText.Foreground = Brushes.White;
            label.TitleText.Effect = null;
            label.Margin = new Thickness(10, 0, 0, 0);
            label.Title = folder.Name + " >";
            label.Folder = folder;
            label.File = folder;
            CrumbPanel.Children.Add(label);
            label.Clicked += crumb_Clicked;
        }

        private void crumb_Clicked(object sender, EventArgs e)
        {
            if (sender is EmbeddedLabel && !BlockInput)
            {
                BlockInput = true;
                var loadingAnim = (sender as EmbeddedLabel).LoadingAnim;
                // The close-and-notify work runs inside the callback passed to the label's
                // LoadingAnim.Load, and finally releases BlockInput even if a handler throws.
                loadingAnim.Load(() =>
                {
                    try
                    {
                        var folder = (sender as EmbeddedLabel).Folder;
                        folder.CloseChildren();
                        if (CrumbSelected != null)
                        { CrumbSelected(folder, null); }
                    }
                    finally
                    {
                        BlockInput = false;
                    }
                });
            }
        }
    }
}
