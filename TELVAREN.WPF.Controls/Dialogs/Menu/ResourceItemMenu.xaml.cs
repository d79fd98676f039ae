using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.WPF.Controls.Dialogs.Menu
{
    /// <summary>
    /// Rename and move-to-folder menu of a library item (file or folder)
    /// </summary>
    public partial class ResourceItemMenu : UserControl
    {
        public Window RootWindow { get; set; }

        public string FilePath { get; set; }

        public object SelectedItem { get; set; }

        // Raised with the name dialog (an EmptyDialog) as sender; the item shows it
        public event EventHandler InputNameDialogDropped;

        // Raised with the new name as sender
        public event EventHandler Renamed;

        public ResourceItemMenu()
        {
            InitializeComponent();
        }

        // Fills the move-to menu with the folders below the given folder
        public void InitMoveToList(string folder)
        {
            // Clearing first keeps repeated calls from stacking entries; a missing folder leaves
            // the menu empty.
            MoveToItem.Items.Clear();
            if (!Directory.Exists(folder))
            {
                return;
            }
            // The given folder is offered too, followed by every nested folder at any depth.
            AddFolder(folder);
            foreach (string dir in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories))
            {
                AddFolder(dir);
            }
        }

        private void AddFolder(string dir)
        {
            MenuItem item = new MenuItem { Header = Path.GetFileName(dir), Tag = dir };
            item.Click += MoveTo_Click;
            MoveToItem.Items.Add(item);
        }

        private void MenuBtn_Click(object sender, RoutedEventArgs e)
        {
            ItemContextMenu.PlacementTarget = MenuBtn;
            ItemContextMenu.IsOpen = true;
        }

        private void RenameItem_Click(object sender, RoutedEventArgs e)
        {
            EmptyDialog dialog = new EmptyDialog();
            InputNameDialog nameDialog = new InputNameDialog(dialog);
            // Only the name is edited; the original extension is added back when the path is
            // built.
            nameDialog.Text = Path.GetFileNameWithoutExtension(FilePath);
            nameDialog.InputFinished += NameDialog_InputFinished;
            dialog.SetMainAreaChild(nameDialog);

            InputNameDialogDropped?.Invoke(dialog, EventArgs.Empty);
        }

        private void NameDialog_InputFinished(object sender, EventArgs e)
        {
            InputNameDialog nameDialog = sender as InputNameDialog;
            string newName = nameDialog.Text.Trim();
            // StopClosing keeps the name dialog open so the user can correct an empty or invalid
            // name.
            if (string.IsNullOrEmpty(newName) || newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                nameDialog.StopClosing = true;
                return;
            }

            string newPath = Path.Combine(Path.GetDirectoryName(FilePath), newName + Path.GetExtension(FilePath));
            // An unchanged name moves nothing; for a folder, a change of letter case alone is also
            // treated as unchanged.
            if (newPath == FilePath || (Directory.Exists(FilePath) && string.Equals(newPath, FilePath, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            // Another entry already has this name. A file whose new name differs only in case
            // passes, because the existing entry is the file itself.
            if ((File.Exists(newPath) || Directory.Exists(newPath)) && !string.Equals(newPath, FilePath, StringComparison.OrdinalIgnoreCase))
            {
                nameDialog.StopClosing = true;
                return;
            }
            if (Directory.Exists(FilePath))
            {
                Directory.Move(FilePath, newPath);
            }
            else
            {
                File.Move(FilePath, newPath);
            }
            // FilePath follows the item so later renames and moves act on its new location.
            FilePath = newPath;

            // The sender is the new name without extension.
            Renamed?.Invoke(newName, EventArgs.Empty);
        }

        private void MoveTo_Click(object sender, RoutedEventArgs e)
        {
            string folder = (sender as MenuItem).Tag as string;
            string target = Path.Combine(folder, Path.GetFileName(FilePath));
            // An entry with the same name in the target folder cancels the move without notice.
            if (File.Exists(target) || Directory.Exists(target))
            {
                return;
            }
            if (Directory.Exists(FilePath))
            {
                // Both paths end in a separator so "A\" is not taken as a prefix of "AB\". Moving
                // C:\lib\A into C:\lib\A\sub is refused; moving it into C:\lib\AB is allowed.
                string source = FilePath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if ((folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(source, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                Directory.Move(FilePath, target);
            }
            else
            {
                File.Move(FilePath, target);
            }
            FilePath = target;
        }
    }
}
