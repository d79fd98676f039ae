using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Dialogs
{
    /// <summary>
    /// Paged picker of a library folder; in the user's own library it offers to create sub folders
    /// </summary>
    public class ImagePicker : LibMediaPicker
    {
        private string _Folder;
        private StackPanel FolderControls;
        private TextBox FolderNameBox;

        // Raised with the folder path as sender when the folder content changed
        public new event EventHandler NeedsUpdate;

        /// <summary>
        /// Write-only. It must be set before New folder does anything.
        /// </summary>
        public string Folder
        {
            set { _Folder = value; }
        }

        public bool FolderControlsVisible
        {
            // FolderControls is built in the constructor, so this setter works right after
            // construction.
            set { FolderControls.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public ImagePicker()
        {
            FolderNameBox = new TextBox { Width = 150, Margin = new Thickness(2) };
            Button newFolderBtn = new Button { Content = "New folder", Margin = new Thickness(2), Padding = new Thickness(6, 0, 6, 0) };
            newFolderBtn.Click += NewFolderBtn_Click;

            FolderControls = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Visibility = Visibility.Collapsed
            };
            FolderControls.Children.Add(FolderNameBox);
            FolderControls.Children.Add(newFolderBtn);
            // Added to the base RootGrid, at the top right, above the picker content.
            RootGrid.Children.Add(FolderControls);
        }

        private void NewFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            string name = FolderNameBox.Text.Trim();
            // Rejects an unset folder, a blank name and invalid file name characters. Path
            // separators are among them, so the new folder always lands directly in _Folder.
            if (string.IsNullOrEmpty(_Folder) || string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return;
            }

            // CreateDirectory does nothing for an existing folder. The box is still cleared and
            // NeedsUpdate is still raised.
            Directory.CreateDirectory(Path.Combine(_Folder, name));
            FolderNameBox.Text = "";
            NeedsUpdate?.Invoke(_Folder, EventArgs.Empty);
        }
    }
}
