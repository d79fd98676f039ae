using System;
using System.IO;

namespace TELVAREN.LMS.Logic
{
    /// <summary>
    /// An online video of the library. Path is its info file (null for a search result),
    /// LocalPath the video on disk (null while not cached).
    /// </summary>
    public class LMSOnlineVideo : LMSFile
    {
        public string VideoUrl { get; set; }
        public string LocalPath { get; set; }

        /// <summary>
        /// Reads the video url from an info file: the first http(s) url line, or the URL= line of a .url shortcut.
        /// </summary>
        public static string ReadUrl(string infoFile)
        {
            if (!System.IO.File.Exists(infoFile))
            {
                return null;
            }
            foreach (string raw in System.IO.File.ReadAllLines(infoFile))
            {
                string line = raw.Trim();
                // The "URL=" prefix of a shortcut line is removed, ignoring case. Other lines are
                // tried as they are.
                if (line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                {
                    line = line.Substring(4).Trim();
                }
                Uri uri;
                // Only absolute http or https urls count, and the first match wins. Null when the
                // file is missing or nothing matches.
                if (Uri.TryCreate(line, UriKind.Absolute, out uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    return line;
                }
            }
            return null;
        }
    }
}
