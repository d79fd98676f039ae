// Stand-in for ZetaLongPaths: the few calls used, done with System.IO (.NET 4.8 handles long paths itself when enabled).
using System.IO;
using System.Linq;

namespace ZetaLongPaths
{
    public static class ZlpIOHelper
    {
        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public static ZlpDirectoryInfo[] GetDirectories(string path, string pattern)
        {
            return Directory.GetDirectories(path, pattern).Select(d => new ZlpDirectoryInfo(d)).ToArray();
        }

        public static string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }
    }

    public class ZlpDirectoryInfo
    {
        public ZlpDirectoryInfo(string path)
        {
            OriginalPath = path;
        }

        public string OriginalPath { get; private set; }
        public string FullName { get { return Path.GetFullPath(OriginalPath); } }
    }

    public class ZlpFileInfo
    {
        public ZlpFileInfo(string path)
        {
            OriginalPath = path;
        }

        public string OriginalPath { get; private set; }
        public string Name { get { return Path.GetFileName(OriginalPath); } }
        public ZlpDirectoryInfo Directory { get { return new ZlpDirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(OriginalPath))); } }
    }
}
