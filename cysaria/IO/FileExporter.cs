/*
 * Writes a WPF element to disk as XAML text, a PNG image or a PDF, and offers save and folder
 * dialogs to pick a target. Export picks the format from the path's extension and hands off to
 * ExportAsXAML, ExportAsPDF or ExportAsPNG. PNG and PDF both render the element to a bitmap
 * through UIConverter.ConvertToBitmapSource, and PDF then places that bitmap on a page in
 * DrawWPFOnPdfPage. XAML export runs a PersistencePreparer before serializing, and the text can
 * optionally go through StringHelper.EncodeTo64. Files saved under the custom library folder also
 * get a thumbnail. Dialog titles, filters and the default file name come from LangSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Windows.Markup;
using System.Xml;
using Microsoft.Win32;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.Utils.IO;
using System.Windows.Media.Imaging;
using PdfSharp.Pdf;
using System.Windows.Forms;
using PdfSharp.Drawing;
using TELVAREN.WPF.Controls.Helpers;
using System.Windows.Controls;
using TELVAREN.WPF.Controls.Images;
using log4net;
using TELVAREN.QUATELOR.ScratchPad.Language;
using TELVAREN.WPF.Controls.Composition;


namespace TELVAREN.QUATELOR.ScratchPad.IO
{
    public class FileExporter
    {
        protected static readonly ILog log = LogManager.GetLogger(typeof(FileExporter));

        /// <summary>
        /// A cancelled dialog returns null, which the overload below treats as nothing to do.
        /// </summary>
        public static void Export(FrameworkElement obj)
        {
            string path = GetPathFromDialog();
            Export(obj, path);

        }

        public static void Export(FrameworkElement obj, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Only the text after the last dot counts, compared in upper case. C:\pads\day.pdf
                // gives PDF, and notes.Kwb gives KWB and XAML output. Any other extension, such as
                // .jpg, is written as PNG. A path without a dot yields the whole uppercased path
                // as the type, which matches nothing and so also goes to PNG.
                string[] ext = path.Split('.');
                if (ext.Length > 0)
                {
                    string type = ext[ext.Length - 1].ToUpper();
                    if (type == "TELVAREN" || type == "ENB" || type == "KWB")
                    {
                        FileExporter.ExportAsXAML(obj, path);
                    }
                    else if (type == "PDF")
                    {
                        FileExporter.ExportAsPDF(obj, path);
                    }
                    else
                    {
                        FileExporter.ExportAsPNG(obj, path);
                    }
                }
                else {
                    FileExporter.ExportAsXAML(obj, path);
                }
            }
        }

        public static void ExportAsPNG(FrameworkElement obj, string path)
        {
            if (path == null) { return; }

            // FileMode.Create truncates an existing file or makes a new one.
            using (FileStream myStream = new FileStream(path, FileMode.Create))
            {

                PngBitmapEncoder pngEncoder = new PngBitmapEncoder();

                // The element is rendered to a bitmap by UIConverter and saved as a single PNG
                // frame.
                pngEncoder.Frames.Add(BitmapFrame.Create(UIConverter.ConvertToBitmapSource(obj)));

                pngEncoder.Save(myStream);
            }
        }

        public static void ExportAsXAML(FrameworkElement obj, string path)
        {
            ExportAsXAML(obj, path, false);
        }

        public static void ExportAsXAML(FrameworkElement obj, string path, bool encode)
        {
            if (path == null) { return; }
            if (obj == null) { return; }

            // The path is split on backslashes only. For C:\docs\pad.telvaren the parts are C:,
            // docs and pad.telvaren, giving dir C:\docs\ and file name pad.telvaren. A path with
            // no backslash skips the folder step entirely.
            string[] dircheck = path.Split('\\');
            if (dircheck.Length > 1) {
                string dir = "";
                for (int i = 0; i < dircheck.Length - 1; i++) {
                    dir += dircheck[i] + "\\";
                }
                string recfilename = dircheck[dircheck.Length - 1];
                // A file name holding any of these characters throws ArgumentException before
                // anything is written; otherwise the target folder is created when missing.
                if (recfilename.Contains('\\') ||
                    recfilename.Contains('/') ||
                    recfilename.Contains('|') ||
                    recfilename.Contains(':') ||
                    recfilename.Contains('*') ||
                    recfilename.Contains('<') ||
                    recfilename.Contains('>') ||
                    recfilename.Contains('"'))
                {
                    throw new ArgumentException();
                }
                else {
                    if (!Directory.Exists(dir)) {
                        Directory.CreateDirectory(dir);
                    }
                }
            }


            using (PersistencePreparer pp = new PersistencePreparer(obj))
            {

                // Start is called before XamlWriter.Save, and the preparer is disposed only after
                // the file is written, so its setup spans the whole serialization.
                pp.Start();

                {
                    StringBuilder sb = new StringBuilder();

                    XmlWriterSettings xws = new XmlWriterSettings();
                    xws.Indent = true;
                    xws.OmitXmlDeclaration = true;

                    XamlDesignerSerializationManager expManager =
                        new XamlDesignerSerializationManager(XmlWriter.Create(sb, xws));
                    // Expression mode writes bindings and other expressions as markup rather than
                    // as their current values.
                    expManager.XamlWriterMode = XamlWriterMode.Expression;
                    XamlWriter.Save(obj, expManager);

                    XmlDocument doc = new XmlDocument();
                    // LoadXml throws unless the serialized text is well-formed XML; InnerXml of
                    // the loaded document is the string that gets written.
                    doc.LoadXml(sb.ToString());

                    string data = doc.InnerXml;
                    if (encode)
                    {
                        data = StringHelper.EncodeTo64(data);
                    }
                    // The writer is closed inside the using block, so its buffered text is flushed
                    // to the file before the stream is disposed.
                    using (FileStream myStream = new FileStream(path, FileMode.Create))
                    {
                        StreamWriter stWr = new StreamWriter(myStream);
                        stWr.Write(data);
                        stWr.Close();
                    }
                }

            }

            // Only files whose path contains the custom library folder get a thumbnail, and only
            // after the XAML file is complete.
            if (path.Contains(ResLibHelper.CustomLibFolder))
            {
                NImageHelper.CreateAndSaveThumbnail(path);
            }


        }

        public static void ExportAsImageStringFile(INImage img, string path)
        {
            StreamWriter stWr = new StreamWriter(path);
            // The file holds the letter c followed by the image data run through
            // StringHelper.EncodeTo64.
            string data = "c" + StringHelper.EncodeTo64(img.ImageData);
            stWr.Write(data);
            stWr.Close();
        }

        public static void ExportAsPDF(IList<FrameworkElement> objlist, string path)
        {

            // A blank path, or a null or empty list, writes no file.
            if (string.IsNullOrWhiteSpace(path) || objlist == null || objlist.Count <= 0)
            {
                return;
            }
            PdfDocument document = new PdfDocument();
            // Each element gets its own page, so n elements give an n-page PDF.
            for (int i = 0; i < objlist.Count; i++)
            {
                var page = document.AddPage();

                // Orientation is set to landscape, so the branch below swaps A4's width and height
                // and the page comes out wider than tall.
                page.Orientation = PdfSharp.PageOrientation.Landscape;
                var size = PdfSharp.PageSizeConverter.ToSize(PdfSharp.PageSize.A4);
                if (page.Orientation == PdfSharp.PageOrientation.Landscape)
                {
                    page.Width = size.Height;
                    page.Height = size.Width;
                }
                else
                {
                    page.Width = size.Width;
                    page.Height = size.Height;
                }

                XGraphics gfx = XGraphics.FromPdfPage(page);

                FileExporter.DrawWPFOnPdfPage(objlist[i], page, gfx,0);

            }
           
            document.Save(path);
        }

        /// <summary>
        /// Single-element variant: one page with PdfSharp's default size and orientation.
        /// </summary>
        public static void ExportAsPDF(FrameworkElement obj, string path)
        {
            PdfDocument document = new PdfDocument();
            PdfPage page = document.AddPage();
            XGraphics gfx = XGraphics.FromPdfPage(page);
            DrawWPFOnPdfPage(obj, page, gfx, 0);
            document.Save(path);
        }

        private static void DrawWPFOnPdfPage(FrameworkElement obj, PdfPage page, XGraphics gfx, int position)
        {
            // The element passes through an in-memory PNG because XImage.FromStream reads an
            // encoded image. The stream is rewound to 0 so reading starts at the first byte.
            MemoryStream pngStream = new MemoryStream();
            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(UIConverter.ConvertToBitmapSource(obj)));
            pngEncoder.Save(pngStream);
            pngStream.Position = 0;
            XImage ximg = PdfSharp.Drawing.XImage.FromStream(pngStream);

            // estimate the desired page size, it reserves 10% of the page area for border and uses 90% for the image
            double width = page.Width.Value;
            double height = page.Height.Value;
            double ximgWidth = width * 0.9;
            // The image height keeps the element's aspect ratio. For example, an 800 by 400
            // element on a page 842 points wide gets width 757.8 and height 378.9, drawn at x
            // 42.1.
            double ximgHeight = (((double)obj.ActualHeight) / ((double)obj.ActualWidth)) * ximgWidth;

            // draw the image in the center of the pdf canvas, the border size is 10% of the size
            gfx.DrawImage(ximg, 0.05 * width, 0.05 * height, ximgWidth, ximgHeight);
        }

        public static string GetPathFromDialog()
        {
            return GetPathFromDialog(FileTypes.all, "");
        }

        public static string GetDirPathFromDialog() {
            // Uses the Windows Forms folder dialog; anything but OK, such as cancel, returns null.
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                return fbd.SelectedPath;
            }
            
            return null;
        }

        public static string GetPathFromDialog(FileTypes type, string name)
        {
            string filter = "";
            // FileTypes.all gets the all-files filter; the switch covers the specific types, and a
            // type it does not list leaves the filter empty.
            if (type == FileTypes.all)
            {
                filter = LangSource.Get("AllFilesCode");
            }
            else
            {
                switch (type)
                {
                    case FileTypes.png:
                        filter = LangSource.Get("ImgFileCode");
                        break;
                    case FileTypes.telvaren:
                        filter = LangSource.Get("TELVARENFileCode");
                        break;
                    case FileTypes.im:
                        filter = LangSource.Get("IMFileCode");
                        break;
                    case FileTypes.kwb:
                        filter = LangSource.Get("KWBFileCode");
                        break;
                    case FileTypes.pdf:
                        filter = LangSource.Get("PDFFileCode");
                        break;
                    case FileTypes.avi:
                        filter = LangSource.Get("AVIFileCode");
                        break;
                    case FileTypes.mp4:
                        filter = LangSource.Get("MP4FileCode");
                        break;
                    case FileTypes.wmv:
                        filter = LangSource.Get("WMVFileCode");
                        break;
                }
            }

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Title = LangSource.Get("ChooseFileDest");

            dlg.Filter = filter;
            // A caller-supplied name pre-fills the dialog; otherwise the localized unnamed text is
            // used.
            if (!string.IsNullOrEmpty(name))
            {
                dlg.FileName = name;
            }
            else {
                dlg.FileName = LangSource.Get("unnamed");
            }

            // ShowDialog returns a nullable bool. True means the user confirmed a file name; any
            // other result returns null.
            if ((bool)dlg.ShowDialog())
            {

                return dlg.FileName;
            }
            else
            {
                return null;
            }
        }
    }
}
