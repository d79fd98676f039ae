/*
 * A lazily created single instance holding paths: the content root, resolved to an absolute path
 * against the current working directory, and cache and user-library folders under the user's
 * Documents folder. The constructor creates the cache folder when it does not exist.
 */
using System;
using System.IO;

namespace TELVAREN.LMS
{
    public class Global
    {
        private static Global _Instance;
        public static Global Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Global();
                }
                return _Instance;
            }
        }

        public String RootPath = "../../../../TELVAREN.Content/IntelliSpace_Content";

        public String CacheFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Solvenex LMS";

        public String UserLib = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\EyeRIS-IntelliSpace\User-Library";
        
        public Global()
        {
            RootPath = Path.GetFullPath(RootPath);
            if (!Directory.Exists(CacheFolder))
            {
                Directory.CreateDirectory(CacheFolder);
            }
        }
    }
}
