// Stand-in for PdfiumViewer: does no real work. No PDF renderer is shipped, so a loaded document has no pages.
using System;
using System.Drawing;
using System.IO;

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
        private PdfDocument()
        {
        }

        public int PageCount { get { return 0; } }

        public static PdfDocument Load(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("PDF file not found", path);
            return new PdfDocument();
        }

        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            throw new ArgumentOutOfRangeException("page", "PDF renderer not available");
        }

        public void Dispose()
        {
        }
    }
}
