/*
 * Builds a minimal two-page PDF in memory, writes it to a temporary file, and checks that
 * OfficeImporter counts its pages and renders pages 0 to 1 as image files with thumbnails. The
 * expected pixel sizes follow from the page boxes at 124 dpi. The finally block removes the PDF,
 * each image and thumbnail, and their folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TELVAREN.WPF.Controls.IO;
using TELVAREN.WPF.Controls.SearchLogic;
using Xunit;

namespace Controls.Tests
{
    public class OfficeImporterTests
    {
        /// <summary>
        /// Each object's offset is recorded before the object is written, so the xref table can
        /// point at it. The table starts with the required free entry for object 0, and startxref
        /// gives the table's own offset. The text is ASCII, so string length equals byte offset.
        /// </summary>
        private static byte[] TwoPagePdf()
        {
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R 4 0 R] /Count 2 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 144 72] >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 72 144] >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        [Fact]
        public void GetPdfPages_RendersEachChosenPageToAnImageAt124Dpi()
        {
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            File.WriteAllBytes(pdf, TwoPagePdf());
            List<CloudImageInfo> pages = new List<CloudImageInfo>();
            try
            {
                Assert.Equal(2, OfficeImporter.GetPdfPageCount(pdf));
                pages = OfficeImporter.GetPdfPages(pdf, 0, 1);

                Assert.Equal(2, pages.Count);
                // Page 1's box is 144 by 72 points; at 124 dpi that is 144/72*124 = 248 by 124
                // pixels. Page 2's box is the reverse.
                Assert.Equal(new[] { "1", "248", "124" }, new[] { pages[0].Title, pages[0].Width, pages[0].Height });
                Assert.Equal(new[] { "2", "124", "248" }, new[] { pages[1].Title, pages[1].Width, pages[1].Height });
                Assert.All(pages, p => Assert.True(File.Exists(p.Url) && File.Exists(p.Thumbnail.Url)));
            }
            finally
            {
                File.Delete(pdf);
                foreach (CloudImageInfo page in pages)
                {
                    File.Delete(page.Url);
                    File.Delete(page.Thumbnail.Url);
                }
                // The images share one folder, named by the path up to the last backslash.
                // Directory.Delete succeeds only once the folder is empty, so the files go first.
                if (pages.Count > 0)
                    Directory.Delete(pages[0].Url.Substring(0, pages[0].Url.LastIndexOf('\\') + 1));
            }
        }
    }
}
