/*
 * Checks that the FileTypes and DocImportType alias names hold: each alias parses or compares to
 * the same value as its main member, unrelated groups stay distinct, and DocImportType holds
 * exactly four distinct values.
 */
using System;
using System.Linq;
using TELVAREN.Utils.IO;
using Xunit;

namespace Utils.Tests
{
    public class EnumAliasTests
    {
        // Names one caller produces and another compares against (TELVAREN.WPF.Controls FileImporter/KExportPanel, cysaria MainMenu/EventManager).
        [Theory]
        [InlineData("TELVAREN", "Hyperic", "XAML_BOARD", "telvaren")]
        [InlineData("ENB", "IM", "Complex", "EnableEVO", "TELVAREN_ONLINE_BOARD", "im")]
        [InlineData("KWB", "KlassWorks", "Welvitor", "kwb")]
        [InlineData("PDF", "Pdf", "pdf")]
        [InlineData("PPT", "PowerPoint", "Powerpoint", "PPTX")]
        [InlineData("DOC", "Word", "Docx", "DOCX")]
        [InlineData("XLS", "Excel", "XLSX")]
        [InlineData("ECLS", "Ecls", "MAP")]
        [InlineData("Image", "IMAGE", "KBackground")]
        [InlineData("All", "Supported", "all")]
        public void FileTypeAliasesShareOneValue(string name, params string[] aliases)
        {
            // Enum.Parse without an ignore-case flag matches case exactly, so lowercase aliases
            // such as telvaren must be members of their own, and a missing name throws and fails
            // that case.
            var value = (FileTypes)Enum.Parse(typeof(FileTypes), name);
            foreach (string alias in aliases)
                Assert.Equal(value, (FileTypes)Enum.Parse(typeof(FileTypes), alias));
        }

        [Fact]
        public void FileTypeGroupsStayApart()
        {
            // Each pair belongs to a different group, so giving them one value through an alias
            // would still pass the theory above but fail here.
            Assert.NotEqual(FileTypes.TELVAREN, FileTypes.IM);
            Assert.NotEqual(FileTypes.IM, FileTypes.KWB);
            Assert.NotEqual(FileTypes.XAML, FileTypes.XAML_BOARD);
            Assert.NotEqual(FileTypes.PNG, FileTypes.Image);
            Assert.NotEqual(FileTypes.AVI, FileTypes.Video);
        }

        [Fact]
        public void DocImportTypeAliasesShareOneValue()
        {
            foreach (var t in new[] { DocImportType.ImportAsIs, DocImportType.Normal, DocImportType.DocImportDefault, DocImportType.ARCHIVE })
                Assert.Equal(DocImportType.AS_PDF_VIEWER, t);
            Assert.Equal(DocImportType.AS_IMAGES, DocImportType.ImportAsImagesPage);
            foreach (var t in new[] { DocImportType.ImportAsInBrowser, DocImportType.ImportnExpand, DocImportType.DocImportOfficeFile })
                Assert.Equal(DocImportType.AS_PAGE_SLIDES, t);
            // Distinct counts underlying values, not names, so merging two groups or adding a
            // member with a new value breaks this count.
            Assert.Equal(4, Enum.GetValues(typeof(DocImportType)).Cast<DocImportType>().Distinct().Count());
        }
    }
}
