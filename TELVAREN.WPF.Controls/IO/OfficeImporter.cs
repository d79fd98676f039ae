/*
 * Turns Office documents and PDFs into page images by driving Word, Excel or PowerPoint through
 * COM interop and rendering PDF pages with PdfiumViewer. Open picks a handler by extension. Word
 * and Excel files are first exported to a PDF, which HandlePdf renders to PNG files, while
 * PowerPoint slides are saved straight to JPG files. GetNRectImages then wraps each file in the
 * temp folder as an NRectImage before ClearTempFolder empties it. The public Convert* methods and
 * ConvertToPdf only produce a PDF path, and GetPdfPages renders a page range into a per-call GUID
 * folder that is left on disk so the returned paths stay valid. Failures inside the try blocks are
 * logged and swallowed, so callers get an empty or partial result instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

using TELVAREN.WPF.Controls.Images;
using TELVAREN.WPF.Controls.SearchLogic;
using log4net;
using PdfiumViewer;

using PD = System.Drawing;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using PP = Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;


namespace TELVAREN.WPF.Controls.IO
{
    public class OfficeImporter
    {
        /// <summary>
        /// One logger for the class, shared by every static method to record swallowed exceptions
        /// at Debug level.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(OfficeImporter));

        /// <summary>
        /// The result is empty for unsupported extensions and null if a handler's temp folder is
        /// missing when GetNRectImages runs.
        /// </summary>
        public static List<NRectImage> Open(string localFileName)
        {
            List<NRectImage> _list = new List<NRectImage>();
            // The extension is upper-cased before matching, so "Report.Docx" still reaches
            // HandleWord; any extension not listed falls through and the empty list is returned.
            switch (Path.GetExtension(localFileName).ToUpper())
            {
                case ".PPT":
                case ".PPTX":
                    _list = HandlePPT(localFileName);
                    break;

                case ".DOC":
                case ".DOCX":
                    _list = HandleWord(localFileName);
                    break;

                case ".XLS":
                case ".XLSX":
                    _list = HandleExcel(localFileName);
                    break;

                case ".PDF":
                    _list = HandlePdf(localFileName);
                    break;
            }
            return _list;
        }

        /// <summary>
        /// Converts the workbook to a PDF in spexcelpexport and hands rendering to HandlePdf, which
        /// builds its list and empties its own folder first; the intermediate PDF is deleted
        /// afterwards with the rest of spexcelpexport.
        /// </summary>
        private static List<NRectImage> HandleExcel(string localFileName)
        {
            List<NRectImage> _imageList = new List<NRectImage>();
            string path = Path.GetTempPath() + @"spexcelpexport\";
            // Created before the try, so a failure to start Excel reaches the caller instead of
            // being logged.
            Excel.Application app = new Excel.Application();
         
            Excel.Workbook wb = null;
            try
            {
                Directory.CreateDirectory(path);
                wb = app.Workbooks.Open(localFileName.ToString(), false, false, Type.Missing, "", "", true, Excel.XlPlatform.xlWindows, "", false, false, 0, false, true, 0);
                // A GUID file name keeps repeated exports from colliding inside the shared folder.
                string finalFileName = path + Guid.NewGuid().ToString() + ".pdf";
                wb.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, finalFileName,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing);
                _imageList = HandlePdf(finalFileName);

            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::HandleExcel:Error while processing excel to png" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
                // Runs on success and failure alike; closing the workbook and quitting Excel stops
                // the automation instance from staying alive after the call.
                if (wb != null)
                {
                    wb.Close(Type.Missing, Type.Missing, Type.Missing);

                }
                if (app != null)
                {
                    app.Quit();
                }
                app = null;
                ClearTempFolder(path);

            }
            return _imageList;
        }

        /// <summary>
        /// Unlike the Word and Excel handlers, slides go straight to image files with no PDF step,
        /// and the JPG files are listed and then deleted.
        /// </summary>
        private static List<NRectImage> HandlePPT(string localFileName)
        {
            List<NRectImage> _imageList = new List<NRectImage>();
            string path = Path.GetTempPath() + @"/sppowerpexport";
            PP.Application app = new PP.Application();
            app.WindowState = PP.PpWindowState.ppWindowMinimized;
            PP.Presentation presentation = null;
            try
            {

                Directory.CreateDirectory(path);
                // Open2007 is used only when the text after the last dot is exactly lowercase
                // "pptx"; "deck.PPTX" and ".ppt" files both go through Open. The msoFalse flags
                // open the file read-write, not untitled and without a window.
                string[] strArray = localFileName.Split('.');
                if (strArray[strArray.Length - 1] == "pptx")
                {
                    presentation = app.Presentations.Open2007(localFileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                }
                else
                {
                    presentation = app.Presentations.Open(localFileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                }
                string saveLocation = path;

                // With the folder as target and ppSaveAsJPG, PowerPoint writes one image per slide
                // into it; the third argument embeds TrueType fonts.
                presentation.SaveAs(saveLocation, PP.PpSaveAsFileType.ppSaveAsJPG, MsoTriState.msoTrue);
                // Files are listed by creation time, so their order follows the order in which
                // they were written.
                _imageList = GetNRectImages(path);

            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::HandlePPT:Error while processing ppt to png" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
                if (presentation != null)
                {
                    presentation.Close();
                }
                                
                if (app != null)
                {
                    app.Quit();
                }
                ClearTempFolder(path);

            }
            return _imageList;
        }

        /// <summary>
        /// Same flow as HandleExcel: the document is saved as a PDF in spwordpexport, rendered by
        /// HandlePdf, and the PDF is deleted in finally.
        /// </summary>
        private static List<NRectImage> HandleWord(string localfileName)
        {
            List<NRectImage> _imageList = new List<NRectImage>();
            string path = Path.GetTempPath() + @"spwordpexport\";
            Word.Application app = new Word.Application();
            Word.Document doc = null;
            try
            {

                Directory.CreateDirectory(path);
                object missing = Type.Missing;
                Word.Documents docs = app.Documents;
                object filename = localfileName;
                // msoFalse is 0, which Word reads as false for ConfirmConversions, ReadOnly and
                // AddToRecentFiles, the first parameters after the file name; the interop
                // signatures take every argument by ref.
                object confirmversion = MsoTriState.msoFalse; ;
                object readonlyvalue = MsoTriState.msoFalse; ;
                object addtorecentfiles = MsoTriState.msoFalse; ;
                doc = docs.Open(ref filename, ref confirmversion, ref readonlyvalue, ref addtorecentfiles, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);


                var finalFileName = path + Guid.NewGuid().ToString() + ".pdf";

                object outputfilepath = finalFileName;
                // wdFormatPDF makes SaveAs write a PDF copy; the document stays open until the
                // finally block closes it.
                object outputformat = Word.WdSaveFormat.wdFormatPDF;
                doc.SaveAs(
                    ref outputfilepath, ref outputformat,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing);
                _imageList = HandlePdf(finalFileName);
                
            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::HandleWord:Error while processing word to png" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
                if (doc != null)
                {
                    Object missing = Type.Missing;
                    doc.Close(ref missing, ref missing, ref missing);

                }
                // Quitting Word here runs even after a failed open or save, so the automation
                // instance does not outlive the call.
                if (app != null)
                {
                    Object missing = Type.Missing;
                    app.Quit(ref missing, ref missing, ref missing);
                }
                ClearTempFolder(path);
            }
            return _imageList;
        }

       
     
        /// <summary>
        /// Renders every page to PNG files in sppdfpexport, wraps them as NRectImages, then deletes
        /// them. Every file present in the folder at listing time is returned, so this relies on
        /// the folder being emptied after each run.
        /// </summary>
        private static List<NRectImage> HandlePdf(string localfileName)
        {
            List<NRectImage> _imageList = new List<NRectImage>();
            string path = Path.GetTempPath() + @"sppdfpexport\";
            try
            {
               
                System.IO.Directory.CreateDirectory(path);
                using (var document = PdfDocument.Load(localfileName))
                {
                    for (int i = 0; i < document.PageCount; i++)
                    {
                        // The same value, 124, is passed for both axes, so page proportions are
                        // kept in the rendered bitmap.
                        var imgsize = 124;
                        var image = document.Render(i, imgsize, imgsize, PdfRenderFlags.CorrectFromDpi);

                        var pngCodec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Png.Guid);
                        var encoderParameters = new EncoderParameters(1);
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                        // path already ends in a backslash, so page 3 becomes
                        // ...\sppdfpexport\_pdf3.png once ChangeExtension adds the extension.
                        string fileName = (path + "_pdf" + i.ToString());
                        string targetFileName = Path.ChangeExtension(fileName, "png");

                        image.Save(targetFileName, pngCodec, encoderParameters);

                    }
                }
                // Listed by creation time, not by name: by name _pdf10 would sort before _pdf2,
                // while creation order follows the loop.
                _imageList = GetNRectImages(path);

            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::HandlePdf:Error while processing pdf to png" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {

                // Runs even after a failed render, so partial PNGs are not picked up by the next
                // call's listing.
                ClearTempFolder(path);
            }
            return _imageList;
        }
        #region Pdf conversion
        /// <summary>
        /// Runs the blocking conversion on a thread-pool thread. Returns "" for a missing file or
        /// an unsupported extension and the unchanged input path for a PDF; ConfigureAwait(false)
        /// means the continuation does not return to the caller's context.
        /// </summary>
        public async static Task<string> ConvertToPdf(string localFileName)
        {
            return await Task.Run(() =>
            {
                string path = "";

                if (!System.IO.File.Exists(localFileName))
                {
                    return path;
                }
                switch (System.IO.Path.GetExtension(localFileName).ToUpper())
                {
                    case ".PPT":
                    case ".PPTX":
                        path = ConvertPpt(localFileName);
                        break;

                    case ".DOC":
                    case ".DOCX":
                        path = ConvertWord(localFileName);
                        break;

                    case ".XLS":
                    case ".XLSX":
                        path = ConvertExcel(localFileName);
                        break;

                    case ".PDF":
                        path = localFileName;
                        break;
                }
                return path;
            }).ConfigureAwait(false);

        }

        /// <summary>
        /// Returns 0 for a missing file; otherwise the whole document is loaded just to read
        /// PageCount, and a load failure is not caught here.
        /// </summary>
        public static int GetPdfPageCount(string localFileName)
        {

            if (!System.IO.File.Exists(localFileName))
            {
                return 0;
            }
            int ret = 0;
            using (var document = PdfDocument.Load(localFileName))
            {
                ret = document.PageCount;
                return ret;
            }


        }
        /// <summary>
        /// Renders zero-based pages from..to inclusive, stopping at the last page. Example: with 5
        /// pages, from 2 and to 10 render pages 2, 3 and 4, titled "3", "4" and "5"; the defaults
        /// render only the first page.
        /// </summary>
        public static List<CloudImageInfo> GetPdfPages(string localfileName, uint from = 0, uint to=0)
        {
            Console.WriteLine("OfficeImporter GetPdfPages called {0} {1} {2}",localfileName, from, to);

            List<CloudImageInfo> ret = new List<CloudImageInfo>();
            if (!System.IO.File.Exists(localfileName))
            {
                return ret;
            }
            int pageCount = GetPdfPageCount(localfileName);
            // A from equal to the page count passes this check, but the loop then runs zero times,
            // so the list is empty as well.
            if (pageCount < from || from<0)
            {
                Console.WriteLine("page indices incorrect, return empty count:{0} from:{1} to:{2}",pageCount,from,to);
                return ret;
            }

            // Each call gets its own GUID subfolder, which is not cleared here because the
            // returned Url and thumbnail paths point into it. While such folders exist,
            // ClearTempFolder's non-recursive delete of sppdfpexport fails and is logged.
            string path = Path.GetTempPath() + @"sppdfpexport\" + Guid.NewGuid().ToString() +@"\";
            try
            {
                Console.WriteLine("OfficeImporter GetPdfPages create folder {0}", path);

                System.IO.Directory.CreateDirectory(path);
                using (var document = PdfDocument.Load(localfileName))
                {
                    Console.WriteLine("OfficeImporter GetPdfPages loaded pdf doc");

                    for (uint i = from; (i <= to && i < document.PageCount); i++)
                    {
                        Console.WriteLine("OfficeImporter GetPdfPages loaded pdf page {0}", i);

                        var imgsize = 124;
                        var image = document.Render((int)i, imgsize, imgsize, PdfRenderFlags.CorrectFromDpi);

                        var pngCodec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Png.Guid);
                        var encoderParameters = new EncoderParameters(1);
                        encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                        string fileName = (path + "_pdf" + i.ToString());
                        string targetFileName = Path.ChangeExtension(fileName, "png");

                        image.Save(targetFileName, pngCodec, encoderParameters);

                        Console.WriteLine("OfficeImporter GetPdfPages loaded pdf page:{0} target:{1}", i, targetFileName);

                        // The 120x120 thumbnail is made from the PNG just saved; the abort
                        // callback is a delegate the API requires.
                        var thumb = PD.Image.FromFile(targetFileName).GetThumbnailImage(120, 120, () => false, IntPtr.Zero);
                        // The thumbnail sits beside its page with a .thumb extension, e.g.
                        // _pdf0.thumb next to _pdf0.png.
                        var thumbFileName = Path.ChangeExtension(fileName, "thumb");
                        thumb.Save(thumbFileName);
                        Console.WriteLine("OfficeImporter GetPdfPages loaded pdf page:{0} target:{1} thumb:{2}", i, targetFileName, thumbFileName);


                        // Title is the one-based page number, and Width and Height hold the
                        // rendered bitmap's pixel size as strings.
                        ret.Add(new CloudImageInfo()
                        { Url=targetFileName, Title = (i+1).ToString(), Height = image.Height.ToString(),Width=image.Width.ToString(), Thumbnail = new CloudImageInfo() { Url = thumbFileName, Width = "150", Height = "150", DownloadPath = thumbFileName } });
                        

                    }
                }

            }
            catch (Exception ex)
            {
                // Pages added before the failure are still returned, so the list can be a prefix
                // of the requested range.
                log.Debug("OfficeImporter::GetPdfPages:Error while processing pdf to png" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            return ret;

        }

        #endregion
        /// <summary>
        /// Returns null for null input. Each entry becomes a KThumbnailImage built from its
        /// thumbnail and full-size paths; an entry that throws, for example one with a null
        /// Thumbnail, is logged and skipped, so the result can be shorter than the input.
        /// </summary>
        public static IList<FrameworkElement> GetPageThumbnails(List<CloudImageInfo> rawresult)
        {
            Console.WriteLine("OfficeImporter GetKThumbnails called");

            if (rawresult == null)
            {
                return null;
            }
            Console.WriteLine("OfficeImporter GetKThumbnails:" + rawresult.Count);

            IList<FrameworkElement> returnResult = new List<FrameworkElement>();

            foreach (var info in rawresult)
            {
                try
                {
                    Console.WriteLine("OfficeImporter GetKThumbnails {0} {1} {2} {3} {4}",info.Thumbnail.Url,info.Url,info.Title,info.Width,info.Height);

                    var thumbnail = new KThumbnailImage(info.Thumbnail.Url, info.Url, info.Title, ImageType.CloudImage, (MetaDataInfo)null);
                    returnResult.Add(thumbnail);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Returns fn whether or not SaveAs succeeded, so a file exists at that path only if the
        /// export completed. The folder is not cleared because the caller needs the PDF, but
        /// HandlePPT uses the same folder and empties it when it finishes.
        /// </summary>
        public static string ConvertPpt(string localFileName)
        {
            string path = Path.GetTempPath() + @"/sppowerpexport";
            string fn = path + @"\" + Guid.NewGuid().ToString() + ".pdf";
            PP.Application app = null;
            PP.Presentation presentation = null;
            try
            {
                // Created inside the try, so a failure to start PowerPoint is logged and the
                // unused path is still returned.
                app = new PP.Application();
                app.WindowState = PP.PpWindowState.ppWindowMinimized;

                Directory.CreateDirectory(path);
                string[] strArray = localFileName.Split('.');
                if (strArray[strArray.Length - 1] == "pptx")
                {
                    presentation = app.Presentations.Open2007(localFileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                }
                else
                {
                    presentation = app.Presentations.Open(localFileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                }
                presentation.SaveAs(fn, PP.PpSaveAsFileType.ppSaveAsPDF, MsoTriState.msoTrue);

            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::HandlePPT:Error while processing ppt to png" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
                if (presentation != null)
                {
                    presentation.Close();
                }
                if (app != null)
                {
                    app.Quit();
                }
                
            }
            return fn;
        }

        /// <summary>
        /// Same contract as ConvertPpt: the PDF path is returned even after a logged failure.
        /// spwordexport is a different folder from HandleWord's spwordpexport, so HandleWord's
        /// cleanup does not touch these PDFs.
        /// </summary>
        public static string ConvertWord(string localFileName)
        {
            string path = Path.GetTempPath() + @"/spwordexport";
            string destFileName = path + @"\" + Guid.NewGuid().ToString() + ".pdf";
          
            Word.Application app = null;
            Word.Document doc = null;
            try
            {
                app = new Word.Application();

                Directory.CreateDirectory(path);
                object missing = Type.Missing;
                Word.Documents docs = app.Documents;
                object filename = localFileName;
                object confirmversion = MsoTriState.msoFalse; ;
                object readonlyvalue = MsoTriState.msoFalse; ;
                object addtorecentfiles = MsoTriState.msoFalse; ;
                doc = docs.Open(ref filename, ref confirmversion, ref readonlyvalue, ref addtorecentfiles, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

                object outputfilepath = destFileName;
                object outputformat = Word.WdSaveFormat.wdFormatPDF;
                doc.SaveAs(ref outputfilepath, ref outputformat, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::ConvertWord:Error while processing word to pdf" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
                if (doc != null)
                {
                    Object missing = Type.Missing;
                    doc.Close(ref missing, ref missing, ref missing);

                }
                if (app != null)
                {
                    Object missing = Type.Missing;
                    app.Quit(ref missing, ref missing, ref missing);
                }
            }
            return destFileName;
        }

        /// <summary>
        /// Returns the PDF path even after a logged failure; spexcelexport is likewise separate
        /// from HandleExcel's spexcelpexport, so that cleanup leaves these files alone.
        /// </summary>
        public static string ConvertExcel(string localFileName)
        {
            string path = Path.GetTempPath() + @"/spexcelexport";
            string finalFileName = path + @"\" + Guid.NewGuid().ToString() + ".pdf";

            Excel.Application app = null;

            Excel.Workbook wb = null;
            try
            {
                app = new Excel.Application();
                Directory.CreateDirectory(path);
                wb = app.Workbooks.Open(localFileName.ToString(), false, false, Type.Missing, "", "", true, Excel.XlPlatform.xlWindows, "", false, false, 0, false, true, 0);
              
                wb.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, finalFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            }
            catch (Exception ex)
            {
                log.Debug("OfficeImporter::ConvertExcel:Error while processing excel to pdf" + ex.Message);
                log.Debug(ex.StackTrace);
            }
            finally
            {
                if (wb != null)
                {
                    wb.Close(Type.Missing, Type.Missing, Type.Missing);

                }
                if (app != null)
                {
                    app.Quit();
                }

            }
            return finalFileName;
        }
        /// <summary>
        /// Deletes files one at a time so one locked file does not stop the rest. Errors are logged
        /// and never thrown, which keeps the calling finally blocks from replacing their result
        /// with an exception.
        /// </summary>
        private static void ClearTempFolder(string path)
        {
            var info = new DirectoryInfo(path);
            if (info.Exists)
            {
                var files = info.GetFiles().OrderBy(f => f.CreationTime).ToArray();
                foreach (FileInfo fi in files)
                {
                    try
                    {
                        File.Delete(fi.FullName);
                    }
                    catch (Exception e)
                    {
                        log.Debug(e.Message);
                        log.Debug(e.StackTrace);
                    }

                }
                try
                {
                    // This delete is not recursive: it fails and is logged if any file or
                    // subfolder survived, such as GetPdfPages' GUID folders under sppdfpexport.
                    Directory.Delete(path);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.Message);
                    log.Debug(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the folder does not exist; otherwise it returns
        /// one NRectImage per file, oldest first.
        /// </summary>
        private static List<NRectImage> GetNRectImages(string path)
        {
            List<NRectImage> _imageList = new List<NRectImage>();
            var info = new DirectoryInfo(path);
            if (info.Exists)
            {
                var files = info.GetFiles().OrderBy(f => f.CreationTime).ToArray();
                foreach (FileInfo fi in files)
                {
                    NRectImage image = new NRectImage(fi.FullName);
                    _imageList.Add(image);
                }
                return _imageList;
            }
            return null;
        }
    }
}
