/*
 * Tests the library model against a real folder tree built under the temp directory. The folder
 * parser turns files into typed items: images, online videos read from .url shortcuts with a
 * ".th-" thumbnail beside them, and cached downloads. Folders list their subfolders and files,
 * collect every file in the tree and track open state. Other tests check that create, rename, move
 * and delete act on disk and also keep parent links and in-memory listings in step.
 */
using System;
using System.IO;
using System.Linq;
using TELVAREN.LMS;
using TELVAREN.LMS.Logic;
using Xunit;

namespace LMS.Tests
{
    public class LibraryModelTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own uniquely named root, because xUnit builds a new class instance
        /// for every test and Dispose removes the whole tree afterwards.
        /// </summary>
        private readonly string Root = Path.Combine(Path.GetTempPath(), "lms-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Builds the tree: Maths holds an image, a text file, a shortcut with its ".th-lesson.png"
        /// thumbnail and a Geometry subfolder with one image, while Physics starts empty.
        /// </summary>
        public LibraryModelTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Maths", "Geometry"));
            Directory.CreateDirectory(Path.Combine(Root, "Physics"));
            File.WriteAllText(Path.Combine(Root, "Maths", "circle.png"), "x");
            File.WriteAllText(Path.Combine(Root, "Maths", "Geometry", "square.jpg"), "x");
            File.WriteAllText(Path.Combine(Root, "Maths", "notes.txt"), "x");
            File.WriteAllText(Path.Combine(Root, "Maths", ".th-lesson.png"), "x");
            File.WriteAllText(Path.Combine(Root, "Maths", "lesson.url"), "[InternetShortcut]\nURL=https://www.youtube.com/watch?v=abc");
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        [Fact]
        public void ParseDirectory_TakesTheFilesOfTheType_UpToMax()
        {
            var maths = Path.Combine(Root, "Maths");
            var factory = new LMSFactory();

            // With FileType.All and a cap of 10, only circle and lesson come back, so the text
            // file and the dotted thumbnail file are not listed as items.
            var all = LMSFolderParser.ParseDirectory(maths, "*", factory, FileType.All, 10);
            Assert.Equal(new[] { "circle", "lesson" }, all.Select(f => f.Name));
            Assert.IsType<LMSImage>(all[0]);
            var video = Assert.IsType<LMSOnlineVideo>(all[1]);
            Assert.Equal("https://www.youtube.com/watch?v=abc", video.VideoUrl);
            // The thumbnail is found next to the shortcut as ".th-" plus the item name plus
            // ".png"; with no cached download, LocalPath stays null.
            Assert.Equal(Path.Combine(maths, ".th-lesson.png"), video.ThumbPath);
            Assert.Null(video.LocalPath);

            // CacheFolder is shared global state; pointing it at Root makes a file named by the
            // MD5 of "lesson" plus ".dl" count as that video's downloaded copy.
            Global.Instance.CacheFolder = Root;
            File.WriteAllText(Path.Combine(Root, StringHelper.EncodeToMD5("lesson") + ".dl"), "x");
            video = (LMSOnlineVideo)LMSFolderParser.ParseDirectory(maths, "*", factory, FileType.Video, 10).Single();
            Assert.Equal(Path.Combine(Root, StringHelper.EncodeToMD5("lesson") + ".dl"), video.LocalPath);

            Assert.Equal(new[] { "circle" }, LMSFolderParser.ParseDirectory(maths, "*", factory, FileType.Image, 10).Select(f => f.Name));
            Assert.Equal(new[] { "lesson" }, LMSFolderParser.ParseDirectory(maths, "*", factory, FileType.Video, 10).Select(f => f.Name));
            // The last argument caps the result: with 1, only one of the two matches is returned.
            Assert.Single(LMSFolderParser.ParseDirectory(maths, "*", factory, FileType.All, 1));
            // The pattern filters names before typing, so "x*" matches none of the Maths files.
            Assert.Empty(LMSFolderParser.ParseDirectory(maths, "x*", factory, FileType.All, 10));
        }

        [Fact]
        public void Folder_ListsItsTree_AndCollectsAllFiles()
        {
            var root = new LMSFolder(Root);
            var maths = root.SubFolders.Single(f => f.Name == "Maths");
            var geometry = maths.SubFolders.Single();

            Assert.Equal(new[] { "Maths", "Physics" }, root.SubFolders.Select(f => f.Name));
            Assert.Same(root, geometry.TopParent);
            // The top folder cannot be deleted, while a nested folder allows delete, rename and
            // move.
            Assert.False(root.IsDeleteEnabled);
            Assert.True(geometry.IsDeleteEnabled && geometry.IsRenameEnabled && geometry.IsMoveEnabled);

            var all = new System.Collections.Generic.List<LMSFile>();
            root.GetAllChildren(all);
            // The expected order puts Geometry's square ahead of the Maths files, so a subfolder's
            // files are gathered before the folder's own.
            Assert.Equal(new[] { "square", "circle", "lesson" }, all.Select(f => f.Name));

            root.IsOpen = maths.IsOpen = geometry.IsOpen = true;
            // CloseChildren leaves the folder itself open and closes only its descendants; Close
            // below shuts the folder and its subfolders.
            maths.CloseChildren();
            Assert.True(maths.IsOpen);
            Assert.False(geometry.IsOpen);
            root.Close();
            Assert.False(root.IsOpen || maths.IsOpen);
        }

        [Fact]
        public void CreateSubFolder_MakesTheDirectory_AndRefusesAnExistingName()
        {
            var root = new LMSFolder(Root);
            var physics = root.SubFolders.Single(f => f.Name == "Physics");

            var optics = physics.CreateSubFolder("Optics");

            Assert.True(Directory.Exists(Path.Combine(Root, "Physics", "Optics")));
            Assert.Same(physics, optics.Parent);
            Assert.Contains(optics, physics.SubFolders);
            // A second subfolder with the same name is refused with ApplicationException rather
            // than merged.
            Assert.Throws<ApplicationException>(() => physics.CreateSubFolder("Optics"));
        }

        [Fact]
        public void Rename_KeepsTheExtension_AndRefusesAnExistingName()
        {
            var maths = new LMSFolder(Root).SubFolders.Single(f => f.Name == "Maths");
            var circle = maths.Single(f => f.Name == "circle");

            // Only the name changes; the ".png" extension stays on the file on disk.
            circle.Rename("disc");

            Assert.Equal("disc", circle.Name);
            Assert.True(File.Exists(Path.Combine(Root, "Maths", "disc.png")));
            Assert.False(File.Exists(Path.Combine(Root, "Maths", "circle.png")));
            var lesson = maths.Single(f => f.Name == "lesson");
            // A stale thumbnail already sits under the new name; after the rename it holds the
            // lesson thumbnail's content "x", so the old one has been replaced.
            File.WriteAllText(Path.Combine(Root, "Maths", ".th-intro.png"), "left over");
            lesson.Rename("intro");
            Assert.Equal(Path.Combine(Root, "Maths", ".th-intro.png"), lesson.ThumbPath);
            Assert.True(File.Exists(lesson.ThumbPath));
            Assert.Equal("x", File.ReadAllText(lesson.ThumbPath));
            // Renaming Geometry to "notes.txt" clashes with the existing file of that name, so
            // folders and files share one namespace for this check.
            Assert.Throws<ApplicationException>(() => maths.SubFolders.Single().Rename("notes.txt"));

            var geometry = maths.SubFolders.Single();
            geometry.Rename("Shapes");
            Assert.True(File.Exists(Path.Combine(Root, "Maths", "Shapes", "square.jpg")));
            // Files already loaded inside a renamed folder report paths under the new folder name.
            Assert.Equal(Path.Combine(Root, "Maths", "Shapes", "square.jpg"), geometry.Single().Path);
        }

        [Fact]
        public void Move_MovesOnDisk_AndReparents()
        {
            var root = new LMSFolder(Root);
            var maths = root.SubFolders.Single(f => f.Name == "Maths");
            var physics = root.SubFolders.Single(f => f.Name == "Physics");
            var circle = maths.Single(f => f.Name == "circle");
            // Enumerates Physics once before anything is moved into it, so the final name check
            // covers a listing that already existed before the moves.
            physics.ToList();

            circle.Move(physics);
            var lesson = maths.Single(f => f.Name == "lesson");
            lesson.Move(physics);
            // Moving the shortcut carries its ".th-" thumbnail along to the target folder.
            Assert.True(File.Exists(Path.Combine(Root, "Physics", ".th-lesson.png")));
            maths.SubFolders.Single().Move(physics);

            Assert.True(File.Exists(Path.Combine(Root, "Physics", "circle.png")));
            Assert.True(File.Exists(Path.Combine(Root, "Physics", "Geometry", "square.jpg")));
            Assert.Same(physics, circle.Parent);
            Assert.DoesNotContain(circle, maths);
            // Physics ends up listing the moved image, the moved shortcut and the moved Geometry
            // folder, compared in sorted order.
            Assert.Equal(new[] { "circle", "Geometry", "lesson" }, physics.Select(f => f.Name).OrderBy(n => n));
            Assert.Equal(Path.Combine(Root, "Physics", "circle.png"), circle.Path);
        }

        [Fact]
        public void Contains_IsTrueForItselfAndDescendantsOnly()
        {
            var root = new LMSFolder(Root);
            var maths = root.SubFolders.Single(f => f.Name == "Maths");
            var geometry = maths.SubFolders.Single();
            var physics = root.SubFolders.Single(f => f.Name == "Physics");

            Assert.True(maths.Contains(maths));
            Assert.True(maths.Contains(geometry));
            Assert.False(maths.Contains(physics));
            Assert.False(geometry.Contains(maths));
            // A file's Contains is false even for its own parent folder.
            Assert.False(maths.Single(f => f.Name == "circle").Contains(maths));
        }

        [Fact]
        public void Delete_RemovesFilesAndFoldersFromDiskAndParent()
        {
            var maths = new LMSFolder(Root).SubFolders.Single(f => f.Name == "Maths");
            var circle = maths.Single(f => f.Name == "circle");
            var geometry = maths.SubFolders.Single();

            circle.Delete();
            geometry.Delete();

            Assert.False(File.Exists(Path.Combine(Root, "Maths", "circle.png")));
            Assert.False(Directory.Exists(Path.Combine(Root, "Maths", "Geometry")));
            Assert.Equal(new[] { "lesson" }, maths.Select(f => f.Name));
        }
    }
}
