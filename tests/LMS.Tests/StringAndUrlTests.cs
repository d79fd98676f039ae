/*
 * Tests the string helpers and the URL reader used for online-video shortcuts: MD5 hashing to a
 * lowercase hex string, removal of characters not allowed in file names, and extraction of the
 * first http or https URL from a text file, with null when none is found or the file is missing.
 */
using System.IO;
using TELVAREN.LMS.Logic;
using Xunit;

namespace LMS.Tests
{
    public class StringAndUrlTests
    {
        [Fact]
        public void StringHelper_HashesAndStrips()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", StringHelper.EncodeToMD5("abc"));
            // The slash and the NUL character are dropped, while the space is kept.
            Assert.Equal("ab c", StringHelper.StripForFileSystem("a/b\0 c"));
        }

        /// <summary>
        /// The cases cover a bare URL, an InternetShortcut "URL=" line, an ftp line skipped for the
        /// later http one, and text without any URL.
        /// </summary>
        [Theory]
        [InlineData("https://www.youtube.com/watch?v=abc\n", "https://www.youtube.com/watch?v=abc")]
        [InlineData("[InternetShortcut]\r\nURL=http://example.org/v\r\n", "http://example.org/v")]
        [InlineData("title\n\nftp://example.org/v\nhttp://example.org/w", "http://example.org/w")]
        [InlineData("no url here", null)]
        public void ReadUrl_FindsTheFirstHttpUrl(string content, string expected)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, content);
            try
            {
                Assert.Equal(expected, LMSOnlineVideo.ReadUrl(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReadUrl_OfAMissingFileIsNull()
        {
            Assert.Null(LMSOnlineVideo.ReadUrl(Path.Combine(Path.GetTempPath(), "missing-info-file.url")));
        }
    }
}
