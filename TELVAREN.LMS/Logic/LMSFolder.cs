/*
 * Represents a library directory whose children are read lazily. The first enumeration lists
 * sub-directories whose names do not start with a dot, in path order, then the media files
 * returned by LMSFolderParser, and caches them all in Children. AddChild and RemoveChild keep that
 * cache in step with the disk changes made by LMSFile, and Reload drops it so the directory is
 * read again. IsOpen and the Close methods track open folders, while TopParent and GetAllChildren
 * walk the hierarchy up and down.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TELVAREN.LMS.Logic
{
    /// <summary>
    /// A directory of the library; enumerates its sub-folders and files (read once, on first use).
    /// </summary>
    public class LMSFolder : LMSFile, IEnumerable<LMSFile>
    {
        /// <summary>
        /// Null means the directory has not been read yet. Updates made while it is null are
        /// skipped, and the later disk read picks them up.
        /// </summary>
        private List<LMSFile> Children;

        public bool IsOpen { get; set; }

        public LMSFolder(string path)
        {
            // The path is made absolute so that path comparisons match. Trailing separators are
            // trimmed so that 'C:\lib\' yields the name 'lib' and not an empty string.
            Path = System.IO.Path.GetFullPath(path);
            Name = System.IO.Path.GetFileName(Path.TrimEnd('/', '\\'));
        }

        public LMSFolder TopParent
        {
            get
            {
                LMSFolder top = this;
                while (top.Parent != null)
                {
                    top = top.Parent;
                }
                return top;
            }
        }

        public IList<LMSFolder> SubFolders
        {
            get { return this.OfType<LMSFolder>().ToList(); }
        }

        public void Close()
        {
            IsOpen = false;
            // Recurses only through folders that have already been read.
            CloseChildren();
        }

        public void CloseChildren()
        {
            if (Children != null)
            {
                foreach (LMSFolder folder in Children.OfType<LMSFolder>())
                {
                    folder.Close();
                }
            }
        }

        public LMSFolder CreateSubFolder(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            // A file of the same name also blocks the new directory.
            if (Directory.Exists(path) || System.IO.File.Exists(path))
            {
                throw new System.ApplicationException("\"" + name + "\" already exists.");
            }
            Directory.CreateDirectory(path);
            LMSFolder folder = new LMSFolder(path);
            AddChild(folder);
            return folder;
        }

        public void GetAllChildren(IList<LMSFile> into)
        {
            foreach (LMSFile file in this)
            {
                // Depth-first: files of sub-folders are added in enumeration order, and folders
                // themselves are never added.
                if (file is LMSFolder)
                {
                    (file as LMSFolder).GetAllChildren(into);
                }
                else
                {
                    into.Add(file);
                }
            }
        }

        internal void AddChild(LMSFile file)
        {
            file.Parent = this;
            // The Contains check keeps the same object from being listed twice.
            if (Children != null && !Children.Contains(file))
            {
                Children.Add(file);
            }
        }

        internal void RemoveChild(LMSFile file)
        {
            if (Children != null)
            {
                Children.Remove(file);
            }
        }

        internal void Reload()
        {
            Children = null;
        }

        public IEnumerator<LMSFile> GetEnumerator()
        {
            if (Children == null)
            {
                Children = new List<LMSFile>();
                foreach (string dir in Directory.GetDirectories(Path).OrderBy(d => d))
                {
                    if (!System.IO.Path.GetFileName(dir).StartsWith("."))
                    {
                        Children.Add(new LMSFolder(dir) { Parent = this });
                    }
                }
                foreach (LMSFile file in LMSFolderParser.ParseDirectory(Path, "*", new LMSFactory(), FileType.All, int.MaxValue))
                {
                    file.Parent = this;
                    Children.Add(file);
                }
            }
            // A copy is enumerated, so a child can be added or removed, e.g. by Delete inside a
            // foreach, without breaking the loop.
            return Children.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
