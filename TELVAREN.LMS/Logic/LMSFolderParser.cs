using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TELVAREN.LMS.Logic
{
    public static class LMSFolderParser
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".cnp" };
        private static readonly string[] VideoExtensions = { ".url", ".mp4", ".wmv", ".avi", ".3gp" };

        /// <summary>
        /// Reads at most max files of the given type from a folder (hidden files, e.g. thumbnails, are skipped).
        /// Videos: a .url info file is an online video (its local copy the cache tool's MD5-named .dl file, when there), a video file a cached one.
        /// </summary>
        public static IList<LMSFile> ParseDirectory(string path, string pattern, ILMSFactory factory, FileType type, int max)
        {
            IList<LMSFile> files = new List<LMSFile>();
            foreach (string file in Directory.GetFiles(path, pattern).OrderBy(f => f))
            {
                // A max of 0 gives an empty list. Skipped files do not count toward max.
                if (files.Count >= max)
                {
                    break;
                }
                string name = System.IO.Path.GetFileNameWithoutExtension(file);
                // Lower-cased so extensions match regardless of case.
                string ext = System.IO.Path.GetExtension(file).ToLowerInvariant();
                // Dot-named files such as ".th-" thumbnails are skipped, and so are files like
                // ".jpg" whose name is empty.
                if (name.StartsWith(".") || name.Length == 0)
                {
                    continue;
                }
                if (type != FileType.Video && ImageExtensions.Contains(ext))
                {
                    files.Add(factory.CreateImage(file, null, name));
                }
                else if (type != FileType.Image && VideoExtensions.Contains(ext))
                {
                    string thumb = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), ".th-" + name + ".png");
                    // A .url file holds the url in its content, which may read as null. A video
                    // file's own path serves as the url.
                    string url = ext == ".url" ? LMSOnlineVideo.ReadUrl(file) : file;
                    LMSFile video = factory.CreateOnlineVideo(url, System.IO.File.Exists(thumb) ? thumb : null, name);
                    // Path is always the file on disk, so the video is editable whatever its url
                    // is.
                    video.Path = file;
                    if (ext != ".url" && video is LMSOnlineVideo)
                    {
                        (video as LMSOnlineVideo).LocalPath = file;
                    }
                    // The cache name is the 32-hex-digit MD5 of the display name plus ".dl". Only
                    // .url videos use it.
                    string cached = System.IO.Path.Combine(Global.Instance.CacheFolder, StringHelper.EncodeToMD5(name) + ".dl");
                    if (ext == ".url" && video is LMSOnlineVideo && System.IO.File.Exists(cached))
                    {
                        (video as LMSOnlineVideo).LocalPath = cached;
                    }
                    files.Add(video);
                }
            }
            return files;
        }
    }
}
