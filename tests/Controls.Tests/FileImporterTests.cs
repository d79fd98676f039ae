using TELVAREN.Utils.IO;
using TELVAREN.WPF.Controls.IO;
using Xunit;

namespace Controls.Tests
{
    public class FileImporterTests
    {
        [Theory]
        [InlineData("JPG", FileTypes.Image)]
        [InlineData("mp4", FileTypes.Video)]
        [InlineData("telvaren", FileTypes.Hyperic)]
        [InlineData("kwb", FileTypes.KlassWorks)]
        [InlineData("pptx", FileTypes.PowerPoint)]
        [InlineData("docx", FileTypes.Word)]
        [InlineData("html", FileTypes.Html)]
        [InlineData("ecls", FileTypes.Ecls)]
        [InlineData("xaml", FileTypes.XAML)]
        [InlineData("svg", FileTypes.SVG)]
        [InlineData("exe", FileTypes.Supported)]
        public void TypeByExtension(string ext, FileTypes expected)
        {
            Assert.Equal(expected, FileImporter.GetFileTypeByExtension(ext));
        }

        [Fact]
        public void TypeByPath_UsesTheLastDot()
        {
            Assert.Equal(FileTypes.Pdf, FileImporter.GetFileTypeByPath(@"C:\lessons\v1.2\notes.PDF"));
            Assert.Equal(FileTypes.Supported, FileImporter.GetFileTypeByPath("README"));
        }
    }
}
