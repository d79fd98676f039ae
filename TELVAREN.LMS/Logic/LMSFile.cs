/*
 * Models one entry of the media library and applies delete, rename and move both on disk and to
 * the parent folder's cached child list. Rename and Move both go through MoveOnDisk, which refuses
 * an existing target, moves the file or directory and then updates Path; for a file it also
 * carries its '.th-<name>.png' thumbnail along. The edit flags need a file path and a Parent, so
 * urls and root entries report them as false.
 */
using System;
using System.IO;

namespace TELVAREN.LMS.Logic
{
    /// <summary>
    /// A file of the library. Path is a file path or a url.
    /// </summary>
    public class LMSFile
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string ThumbPath { get; set; }
        public LMSFolder Parent { get; set; }

        /// <summary>
        /// True when the file lies on disk (not a url or a search result).
        /// </summary>
        public bool IsEditable
        {
            get
            {
                Uri uri;
                return Path != null && Uri.TryCreate(Path, UriKind.Absolute, out uri) && uri.IsFile;
            }
        }

        public bool IsDeleteEnabled { get { return IsEditable && Parent != null; } }
        public bool IsRenameEnabled { get { return IsEditable && Parent != null; } }
        public bool IsMoveEnabled { get { return IsEditable && Parent != null; } }

        public void Delete()
        {
            if (this is LMSFolder)
            {
                Directory.Delete(Path, true);
            }
            else
            {
                System.IO.File.Delete(Path);
            }
            // Drops this entry from the parent's cached list, so the next enumeration of the
            // parent no longer shows it.
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }
        }

        public void Rename(string name)
        {
            // Files keep their extension and folders do not, so renaming 'C:\lib\cat.png' to 'dog'
            // targets 'C:\lib\dog.png'.
            string target = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path),
                name + (this is LMSFolder ? "" : System.IO.Path.GetExtension(Path)));
            MoveOnDisk(target);
            Name = name;
        }

        /// <summary>
        /// True when the folder is this file itself or lies inside it.
        /// </summary>
        public bool Contains(LMSFolder folder)
        {
            // Walks from the given folder up through its parents. Paths are compared too, because
            // separate LMSFolder objects can stand for the same directory.
            for (LMSFolder f = folder; f != null; f = f.Parent)
            {
                if (f == this || (Path != null && f.Path == Path))
                {
                    return true;
                }
            }
            return false;
        }

        public void Move(LMSFolder folder)
        {
            MoveOnDisk(System.IO.Path.Combine(folder.Path, System.IO.Path.GetFileName(Path)));
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }
            // AddChild sets Parent again, but adds to the new folder's list only if that list has
            // already been read.
            Parent = folder;
            folder.AddChild(this);
        }

        private void MoveOnDisk(string target)
        {
            // An existing file or directory of that name raises an ApplicationException whose
            // message can be shown to the user.
            if (System.IO.File.Exists(target) || Directory.Exists(target))
            {
                throw new ApplicationException("\"" + System.IO.Path.GetFileName(target) + "\" already exists.");
            }
            if (this is LMSFolder)
            {
                // The cached children still hold the old paths, so Reload drops them and they are
                // read again from the new place.
                Directory.Move(Path, target);
                (this as LMSFolder).Reload();
            }
            else
            {
                System.IO.File.Move(Path, target);
                Path = target;
                // The thumbnail sits beside the file, so moving 'a\cat.png' to 'b\dog.png' gives
                // 'b\.th-dog.png'.
                string thumb = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(target), ".th-" + System.IO.Path.GetFileNameWithoutExtension(target) + ".png");
                if (ThumbPath != null && System.IO.File.Exists(ThumbPath))
                {
                    // Any thumbnail already at the target name is removed first, because File.Move
                    // does not overwrite.
                    System.IO.File.Delete(thumb);
                    System.IO.File.Move(ThumbPath, thumb);
                    ThumbPath = thumb;
                }
            }
            Path = target;
        }
    }
}
