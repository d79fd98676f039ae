/*
 * Turns a file path, or one picked in an open-file dialog, into a displayable object by mapping
 * the path's last dot-separated segment to a FileTypes value and dispatching to a per-type
 * importer. Most branches first reject files over a size limit with a localized message box and
 * return null. Images have their own smaller limit, and Word, PowerPoint and Excel files first
 * require a registered Word install. XAML-based formats are read as text, rewritten to current
 * namespace and assembly names, then parsed. eCLS packages are unpacked into a shared data folder
 * and their main.json header is returned, and screen captures from videos created here are
 * re-raised through the static ItemCaptured event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Microsoft.Win32;



using System.IO;
using System.Windows.Markup;
using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.Player;
using TELVAREN.WPF.Controls.DropLayer;
using log4net;
using System.IO.Compression;
using ZetaLongPaths;
using TELVAREN.WPF.Controls.EclsModels;
using System.Net.Http;
using System.Net.Http.Headers;
using TELVAREN.WPF.Controls.Helpers;


namespace TELVAREN.WPF.Controls.IO
{
    public class FileImporter
    {
        /// <summary>
        /// Raised with a null sender whenever a video created by ImportVideo reports a screen
        /// capture; subscribers get a fresh args object wrapping the captured element.
        /// </summary>
        public static event DropLayerEventHandler ItemCaptured;

        protected static readonly ILog log = LogManager.GetLogger(typeof(FileImporter));


        /// <summary>
        /// Lowercase extensions without the dot; GetFileTypeByExtension lowercases its input before
        /// comparing, so matching is case-insensitive.
        /// </summary>
        static string[] ImageTypes = new string[] { "jpg", "png", "gif", "tiff", "bmp" };
         static string[] VideoTypes = new string[] { "avi", "wmv", "mp4" };
       

        /// <summary>
        /// Import file from file directory.
        /// </summary>
        /// <returns></returns>
        public static object Import(string path)
        {
            // The detected type is discarded by this overload; it exists only to satisfy the out
            // parameter of the full Import.
            FileTypes type = FileTypes.Supported;

            // A null or empty path opens the open-file dialog; if the user cancels, the dialog
            // yields null and the full Import returns null.
            if (string.IsNullOrEmpty(path))
                path = GetPathFromDialog();

            return Import(out type, path, DocImportType.ImportAsIs, null);


        }


        /// <summary>
        /// Holds the most recent video built by ImportVideo; each call overwrites it.
        /// </summary>
        static NVideo video = null;


        /// <summary>
        /// Import file from file directory.
        /// </summary>
        /// <returns></returns>
        public static object Import(out FileTypes type)
        {
            // Unlike Import(string), this overload always shows the dialog, and it reports the
            // detected type to the caller.
            var path = GetPathFromDialog();
            return Import(out type, path, DocImportType.ImportAsIs, null);


        }


        /// <summary>
        /// Import file from file directory.
        /// </summary>
        /// <returns></returns>
        public static object Import(out FileTypes type, string path, DocImportType doctype, Window RootWindow)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Split always yields at least one element, so a path with no dot treats the whole
                // path as the extension, which normally maps to Supported.
                var res = path.Split('.');
                if (res.Length > 0)
                {
                    // Uppercased here and lowercased again in GetFileTypeByExtension, so
                    // "Slide.PPTX" and "slide.pptx" both map to PowerPoint.
                    var extRaw = res[res.Length - 1].ToUpper();
                    var filetype = GetFileTypeByExtension(extRaw);

                    type = filetype;

                    // The three XAML-based formats share one parser; the 200 MB check runs before
                    // the file is read.
                    if (filetype == FileTypes.Hyperic || filetype == FileTypes.Complex || filetype == FileTypes.KlassWorks)
                    {
                        if (!CheckFileSize(path))
                            return null;
                        return ImportXAML(path);
                    }
                    else if (filetype == FileTypes.Video)
                    {
                        if (!CheckFileSize(path))
                            return null;
                        return ImportVideo(path);
                    }
                    else if (filetype == FileTypes.PowerPoint || filetype == FileTypes.Word || filetype == FileTypes.Excel)
                    {
                      // Office formats skip CheckFileSize here; ImportDocAs applies the Office
                      // check and picks the presentation from doctype.
                      return  ImportDocAs(doctype, filetype, path, RootWindow);
                    }
                    else if (filetype == FileTypes.Html)
                    {
                        if (!CheckFileSize(path))
                            return null;
                        return new InternetBrowserCef(path);
                    }
                    else if (filetype == FileTypes.Swf)
                    {
                        if (!CheckFileSize(path))
                            return null;
                        return ImportFlash(new Uri(path));
                    }
                    else if (filetype == FileTypes.Composites)
                    {
                        if (!CheckFileSize(path))
                            return null;
                        return ImportCNP(path);
                    }
                    else if (filetype == FileTypes.Pdf)
                    {
                        // A PDF goes through ImportDocAs only for the page-image or browser modes;
                        // every other mode uses the PDF viewer with fixed size arguments.
                        if (doctype == DocImportType.ImportAsImagesPage || doctype == DocImportType.ImportAsInBrowser)
                        {
                          return  ImportDocAs(doctype, filetype, path, RootWindow);
                        }
                        else
                        {
                            return new PDFViewer(path, 695, 355);
                        }
                    }
                    else if (filetype == FileTypes.CN3D)
                    {
                        if (!CheckFileSize(path))
                            return null;

                        // Parses the file as XAML first and passes both the parsed element, which
                        // is null if parsing failed, and the original path to the 3D viewer.
                        return new _3DViewer(ImportXAML(path), path);

                    }
                    else if (filetype == FileTypes.Unity3d)
                    {
                        if (!CheckFileSize(path))
                            return null;

                        return new UnityViewer(path);
                    }
                    else if (filetype == FileTypes.Ecls)
                    {
                        if (!CheckFileSize(path))
                            return null;

                        return ImportECLS(path);
                    }
                    else
                    {
                        // Every type without its own branch ends here, including Image, Supported,
                        // XAML, SVG and Sound, so unknown extensions are opened as images subject
                        // to the 5 MB limit.
                        return ImportImage(path);
                    }
                }
                else
                {
                    type = FileTypes.Supported;
                    return null;
                }
            }
            else
            {
                type = FileTypes.Supported;
                return null;
            }
        }

        /// <summary>
        /// Chooses how a document is presented: as a list of page images, inside the Office file
        /// control bound to RootWindow, or by default in an OfficeViewer tagged with the file type.
        /// </summary>
        private static object ImportDocAs(DocImportType type,FileTypes filetype ,string path, Window RootWindow)
        {
            // PDFs never need Office, so the install check only blocks Word, PowerPoint and Excel
            // files and returns null after informing the user.
            if (filetype != FileTypes.Pdf && !IsOfficeInstalled())
            {
                MessageBox.Show("Please install Microsoft Office to view this file.", "Microsoft Office", MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }

            switch (type)
            {
                case DocImportType.ImportAsImagesPage:

                    return ImportOfficeFileInPages(path);

                case DocImportType.ImportAsInBrowser:

                    return new Dialogs.OfficeFileControl(null, RootWindow, path);

                default:
                    return new OfficeViewer(path) { FileType = filetype };

            }
        }
        /// <summary>
        /// Treats Office as installed when the machine-wide App Paths registry entry for
        /// Winword.exe exists; only Word's entry is checked, even for PowerPoint and Excel files.
        /// </summary>
        public static bool IsOfficeInstalled()
            
        {
            RegistryKey word = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Winword.exe");
            // The key is opened only to test for its existence, so it is closed at once; the
            // reference stays non-null after Close, so the return value still reflects the lookup.
            if (word != null)
                word.Close();  

            return word != null;
        }

        /// <summary>
        /// Import Image from path
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static FrameworkElement ImportImage(string file)
        {
          
            if (file != null)
            {
                // A file over the image limit is rejected before any image control is created.
                if (!CheckImageResolution(file))
                    return null;
                return new NRectImage(file);


            }

            return null;
        }

        /// <summary>
        /// Despite its name, compares the file length in bytes against 5 MB (5,242,880 bytes)
        /// rather than pixel dimensions; a file of exactly 5,242,880 bytes still passes.
        /// </summary>
        static bool CheckImageResolution(string imgFile)
        {
            var fileInfo = new FileInfo(imgFile);
            var imgSize = fileInfo.Length;

            int maxSize = 5 * 1024 * 1024; // 5 MB

            if (imgSize <= maxSize)
                return true;

            MessageBox.Show(
                LangSource.Get("LargeSizeImage"),
                LangSource.Get("CouldNotOpenCaption"),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

            return false;
        }

        /// <summary>
        /// Shared size gate for most non-image imports: 200 MB is 209,715,200 bytes, and larger
        /// files show a localized warning and return false.
        /// </summary>
        public static bool CheckFileSize(string docFile)
        {
            var fileInfo = new FileInfo(docFile);
            var imgSize = fileInfo.Length;

            int maxSize = 200 * 1024 * 1024; // 200 MB

            if (imgSize <= maxSize)
                return true;

            MessageBox.Show(
                LangSource.Get("LargeFile"),
                LangSource.Get("LargeFileCaption"),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

            return false;
        }

       

        /// <summary>
        /// Import from xaml encoded file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static FrameworkElement ImportXAML(string file)
        {
            // Plain-text files are read without base64 decoding.
            return (ImportXAML(file, false));
        }



        /// <summary>
        /// A CNP file is stored as an image encoded in text; the decoded string is assigned to
        /// ImageData, and Init must follow so the image is built from it.
        /// </summary>
        public static FrameworkElement ImportCNP(string file)
        {
            NRectImage img = new NRectImage();
            img.ImageData = ImportAsImageStringFile(file);
            img.Init();

            return img;
        }


        /// <summary>
        /// Import XAML from file. All XAML(4.0) namesapces are taken into account. 
        /// </summary>
        /// <param name="file">file to read XAML from</param>
        /// <param name="decode">is XAML encoded or plain text</param>
        /// <returns></returns>
        public static FrameworkElement ImportXAML(string file, bool decode)
        {

            // A null or empty path returns null without touching the file system.
            if (!string.IsNullOrEmpty(file))
            {
                FrameworkElement fe = null;
                try
                {
                    using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        // Closing the reader also closes the underlying FileStream; the using
                        // block then disposes it again harmlessly.
                        StreamReader sr = new StreamReader(fs);
                        string str = sr.ReadToEnd();
                        sr.Close();

                        if (decode)
                            str = StringHelper.DecodeFrom64(str);

                        // Rewrites older ";assembly=core" references to spcore first, so that the
                        // final replacement below moves both old and spcore references to iscore
                        // in one step.
                        str = str.Replace(";assembly=core", ";assembly=spcore");

                        // If the Images namespace is not yet declared, a cnxwpfci prefix for it is
                        // added next to each occurrence of the standard XAML namespace, and
                        // NRectImage elements under the old cnxnuispc prefix are moved to it.
                        if (!str.Contains("cnxwpfci") && !str.Contains("clr-namespace:TELVAREN.WPF.Controls.Images;assembly=TELVAREN.WPF.Controls"))
                        {
                            str = str.Replace("http://schemas.microsoft.com/winfx/2006/xaml\"", "http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:cnxwpfci=\"clr-namespace:TELVAREN.WPF.Controls.Images;assembly=TELVAREN.WPF.Controls\"");
                            str = str.Replace("cnxnuispc:NRectImage", "cnxwpfci:NRectImage");
                        }

                        // The same injection for the Composition namespace; unprefixed GroupCanvas
                        // opening and closing tags are both rewritten so the element names still
                        // match.
                        if (!str.Contains("cnxwpfcc") && !str.Contains("clr-namespace:TELVAREN.WPF.Controls.Composition;assembly=TELVAREN.WPF.Controls"))
                        {
                            str = str.Replace("http://schemas.microsoft.com/winfx/2006/xaml\"", "http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:cnxwpfcc=\"clr-namespace:TELVAREN.WPF.Controls.Composition;assembly=TELVAREN.WPF.Controls\"");
                            str = str.Replace("<GroupCanvas", "<cnxwpfcc:GroupCanvas");
                            str = str.Replace("</GroupCanvas", "</cnxwpfcc:GroupCanvas");
                        }

                        // Runs after the injections, which use the TELVAREN.WPF.Controls assembly
                        // name and so are not affected.
                        str = str.Replace("assembly=spcore", "assembly=iscore");
                        
                        // The parsed root must be a FrameworkElement; a failed cast or parse error
                        // lands in the catch below.
                        fe = (FrameworkElement)RestrictedXamlReader.Parse(str);
                        PersistencePreparer.InitAfterDeserialization(fe);
                        
                    }

                }
                catch (Exception e)
                {
                   // Any read, decode or parse failure is only logged at debug level, and the
                   // method returns null.
                   log.Debug($"{e.Message} {e.StackTrace}");
                }

                return fe;
            }

            return null;
        }

        /// <summary>
        /// Import from eCLS file: extracts the package and reads its JSON header.
        /// </summary>
        /// <param name="file">eCLS package to extract</param>
        /// <returns></returns>
        public static object ImportECLS(string file)
        {
            // Deletes the previous header so that an archive without main.json fails when the
            // header is read, instead of returning a stale header.
            if (File.Exists(ResLibHelper.InstellispaceData + "\\main.json"))
            {
                File.Delete(ResLibHelper.InstellispaceData + "\\main.json");
            }

            // overwrite what an earlier import of the lesson left there
            using (ZipArchive archive = ZipFile.OpenRead(file))
            {
                // Entries with an empty Name are directory entries, so only files are extracted;
                // each target folder is created first because ExtractToFile does not create it.
                foreach (ZipArchiveEntry entry in archive.Entries.Where(en => en.Name != ""))
                {
                    string target = Path.Combine(ResLibHelper.InstellispaceData, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }

            HeaderJSON header;
            using (var reader = new StreamReader(ResLibHelper.InstellispaceData + "\\main.json"))
            {
                var json = reader.ReadToEnd();
                // The header is read only after extraction finishes, so it comes from the archive
                // just opened.
                header = HeaderJSON.FromJson(json);
            }

            return header;
        }


        /// <summary>
        /// imports an office file as page images.
        /// </summary>
        /// <param name="file"></param>
        public static global::System.Collections.Generic.IList<NRectImage> ImportOfficeFileInPages(string file)
        {

            // Returns one NRectImage per page as produced by OfficeImporter.
            return OfficeImporter.Open(file);
        }

       

        
        /// <summary>
        /// Opens file dialog and asks the user to choose the file. the return value is the path of the selected file.
        /// </summary>
        /// <returns></returns>
        public static string GetPathFromDialog()
        {
            // Uses the filter for all supported types.
            return GetFilenameFromDialog(FileTypes.Supported);
        }


        /// <summary>
        /// Import video from path
        /// </summary>
        /// <returns></returns>
        public static FrameworkElement ImportVideo(string path)
        {
            // Each call creates a new player and replaces the static reference; the local copy
            // lets the Closed handler act on this instance even after a later import replaces the
            // field.
            video = new NVideo(path, null);
            NVideo imported = video;
            // On close, the capture handler is removed from this instance. Removal works because a
            // new delegate to the same static method compares equal.
            video.Closed += (s, e) => Video_Closed(imported, e);
            video.ScreenCaptured += new DropLayerEventHandler(Video_ScreenCaptured);
            return video;
        }

        static void Video_Closed(object sender, EventArgs e)
        {
            (sender as NVideo).ScreenCaptured -= new DropLayerEventHandler(Video_ScreenCaptured);
        }

        static void Video_ScreenCaptured(object sender, DropLayerEventArgs args)
        {
            // Forwards to ItemCaptured only when it has subscribers; the sender is dropped and
            // replaced by null.
            if (ItemCaptured != null)
                ItemCaptured(null, new DropLayerEventArgs(args.DroppedElement));
        }

        public static FrameworkElement ImportFlash(Uri source)
        {
            if (source != null)
            {
                // LocalPath turns a file URI back into a plain file-system path for the player.
                return new WPFFlashPlayer(source.LocalPath);
            }
            return null;
        }

        public static string ImportAsImageStringFile(string path)
        {
            // Reads through ZlpIOHelper and drops the first character before base64 decoding, so
            // the payload must start with one leading marker character; an empty file makes
            // Substring(1) throw.
            return StringHelper.DecodeFrom64(ZlpIOHelper.ReadAllText(path).Substring(1));
        }



        public static string GetFilenameFromDialog(FileTypes type)
        {
            string filter = "";


            // Each listed type gets its filter from a localized resource string; types without a
            // case, such as Pdf or Ecls, keep the initial filter.
            switch (type)
            {
                case FileTypes.Image:
                    filter = LangSource.Get("ImgFileImpCode");
                    break;

                case FileTypes.Hyperic:
                    filter = LangSource.Get("TELVARENFileImpCode");
                    break;
                case FileTypes.Complex:
                    filter = LangSource.Get("IMFileImpCode");
                    break;
                case FileTypes.KlassWorks:
                    filter = LangSource.Get("KWBFileCode");

                    break;
                case FileTypes.Video:

                    filter = LangSource.Get("VideoFileImpCode");

                    break;

                case FileTypes.Supported:
                    filter = LangSource.Get("SupportedFileImpCode");
                    break;

                case FileTypes.PowerPoint:
                    filter = LangSource.Get("PPTFileImpCode");
                    break;
                case FileTypes.Word:
                    filter = LangSource.Get("DOCFileImpCode");
                    break;
                case FileTypes.Excel:
                    filter = LangSource.Get("XLSFileImpCode");
                    break;
                case FileTypes.Html:
                    filter = LangSource.Get("HTMLFileImpCode");
                    break;
                case FileTypes.Swf:

                    filter = LangSource.Get("FlashFileImpCode");

                    break;
                case FileTypes.Sound:
                    filter = LangSource.Get("SoundFileImpCode");

                    break;
            }

            OpenFileDialog dia = new OpenFileDialog();
            dia.Filter = filter;

            dia.Title = LangSource.Get("ChooseFile");
            // ShowDialog returns a nullable bool; Value is false when the user cancels, and then
            // null is returned.
            if (dia.ShowDialog().Value)
            {
                return dia.FileName;
            }

            return null;
        }



        public static FileTypes GetFileTypeByPath(string path)
        {


            // Throws on a null path. Unlike Import, no uppercasing is done, since
            // GetFileTypeByExtension lowercases anyway.
            var res = path.Split('.');

            if (res != null && res.Length > 0)
            {
                var extRaw = res[res.Length - 1];
                return GetFileTypeByExtension(extRaw);
            }

            return FileTypes.Supported;
        }

        /// <summary>
        /// Maps a bare extension to a FileTypes value, for example "Report.PDF" gives "pdf" and so
        /// Pdf, while "photo.jpeg" is not in ImageTypes and so gives Supported.
        /// </summary>
        public static FileTypes GetFileTypeByExtension(string ex)
        {
            ex = ex.ToLower();

            if (ImageTypes.Contains(ex))
            {
                return FileTypes.Image;
            }
            else if (VideoTypes.Contains(ex))
            {
                return FileTypes.Video;
            }
            else if (ex == "telvaren")
            {
                return FileTypes.Hyperic;
            }
            else if (ex == "enb")
            {
                return FileTypes.Complex;
            }
            else if (ex == "kwb")
            {
                return FileTypes.KlassWorks;
            }
            else if (ex == "pdf")
            {
                return FileTypes.Pdf;
            }
            else if (ex == "ppt" || ex == "pptx")
            {
                return FileTypes.PowerPoint;
            }
            else if (ex == "doc" || ex == "docx")
            {
                return FileTypes.Word;
            }
            else if (ex == "xls" || ex == "xlsx")
            {
                return FileTypes.Excel;
            }
            else if (ex == "htm" || ex == "html")
            {
                return FileTypes.Html;
            }
            else if (ex == "swf")
            {
                return FileTypes.Swf;
            }
            else if (ex == "cnp")
            {
                return FileTypes.Composites;
            }
            else if (ex == "cn3d")
            {
                return FileTypes.CN3D;
            }
            else if (ex == "unity3d")
            {
                return FileTypes.Unity3d;
            }

            else if (ex == "ecls")
            {
                return FileTypes.Ecls;
            }
            else if (ex == "xaml")
            {
                return FileTypes.XAML;
            }
            else if (ex == "svg")
            {
                return FileTypes.SVG;
            }
            else
            {
                // Supported doubles as the fallback for any unrecognized extension.
                return FileTypes.Supported;
            }


        }

        


    }


}
