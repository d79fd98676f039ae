// Stand-in for PdfiumViewer: the members the product calls, handed on to Docnet.Core (PDFium). Renders use dpiX for both axes.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Docnet.Core.Readers;

namespace PdfiumViewer
{
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0,
        CorrectFromDpi = 8
    }

    public class PdfDocument : IDisposable
    {
        private readonly string _path;
        private readonly IDocReader _reader;

        private PdfDocument(string path)
        {
            _path = path;
            _reader = DocLib.Instance.GetDocReader(path, new PageDimensions(1));
        }

        public int PageCount { get { return _reader.GetPageCount(); } }

        public static PdfDocument Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("PDF file not found", path);
            return new PdfDocument(path);
        }

        /// <summary>
        /// The flags are never read here, whereas PdfiumViewer applies them to the render.
        /// </summary>
        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            using (var reader = DocLib.Instance.GetDocReader(_path, new PageDimensions(dpiX / 72.0)))
            using (var pageReader = reader.GetPageReader(page))
            {
                int width = pageReader.GetPageWidth();
                int height = pageReader.GetPageHeight();
                byte[] bgra = pageReader.GetImage(new NaiveTransparencyRemover());
                var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                Marshal.Copy(bgra, 0, data.Scan0, bgra.Length);
                bitmap.UnlockBits(data);
                bitmap.SetResolution(dpiX, dpiY);
                return bitmap;
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
