/*
 * Holds the library, template, temporary and user document folders as settable static properties,
 * filled by the static constructor and again by each LoadSettings call, which overwrites any value
 * set by hand. GetImagesByPath lists a folder's library files filtered by extension.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace TELVAREN.WPF.Controls.Helpers
{
    /// <summary>
    /// Folders of the resource library and the program data.
    /// The base folders can be set in the appSettings of the program (keys ResLib.*).
    /// </summary>
    public static class ResLibHelper
    {
        /// <summary>
        /// Extensions are compared in lower case, so .JPG also matches.
        /// </summary>
        private static readonly string[] PictureExtensions = new string[] { ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".bmp" };
        private static readonly string[] BoardItemExtensions = new string[] { ".xaml", ".enb", ".svg" };

        public static string ProgramData { get; set; }
        public static string InstellispaceData { get; set; }
        public static string LibPath { get; set; }
        public static string TemplatePath { get; set; }
        public static string CustomLibFolder { get; set; }
        public static string TempDocPath { get; set; }
        public static string MyDocumentsPath { get; set; }
        public static string UnsafeWordsFilePath { get; set; }

        static ResLibHelper()
        {
            LoadSettings();
        }

        public static void LoadSettings()
        {
            // ProgramData and MyDocumentsPath come from appSettings when the key holds a non-blank
            // value, otherwise from the Windows special folders.
            ProgramData = Setting("ResLib.ProgramData", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TELVAREN"));
            MyDocumentsPath = Setting("ResLib.MyDocuments", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TELVAREN"));
            // Derived paths are built after their base, so they follow a configured ProgramData or
            // LibPath.
            InstellispaceData = Path.Combine(ProgramData, "Data");
            LibPath = Setting("ResLib.LibPath", Path.Combine(ProgramData, "Library"));
            TemplatePath = Setting("ResLib.TemplatePath", Path.Combine(ProgramData, "Templates"));
            CustomLibFolder = Path.Combine(LibPath, "My Library");
            // The temporary folder has no appSettings key.
            TempDocPath = Path.Combine(Path.GetTempPath(), "TELVAREN");
            UnsafeWordsFilePath = Path.Combine(ProgramData, "unsafewords.txt");
        }

        // Files of a folder shown in the library: pictures and saved board items.
        // includeSubFolders also lists the files of the sub folders, onlyPictures leaves the board items out.
        public static string[] GetImagesByPath(string path, bool includeSubFolders = false, bool onlyPictures = false)
        {
            // A missing folder gives an empty array instead of an exception.
            if (!Directory.Exists(path))
            {
                return new string[0];
            }

            IEnumerable<string> files = Directory.GetFiles(path, "*", includeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            return files.Where(f =>
            {
                string ext = Path.GetExtension(f).ToLower();
                // Names starting with a dot are excluded; the result is sorted by full path.
                return !Path.GetFileName(f).StartsWith(".") && (PictureExtensions.Contains(ext) || (!onlyPictures && BoardItemExtensions.Contains(ext)));
            }).OrderBy(f => f).ToArray();
        }

        private static string Setting(string key, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[key];
            // A blank or whitespace value counts as not set.
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }
    }
}
