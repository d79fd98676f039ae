using System;
using System.IO;
using System.Text;

namespace TELVAREN.LMS.Helper
{
    public class ImportHelper
    {
        /// <summary>
        /// Reads a .cnp file: its text after the first character is the base64 form of the image string.
        /// </summary>
        public static string ImportAsImageStringFile(string path)
        {
            // The first character is dropped before decoding, so an empty file throws. The decoded
            // bytes are read as UTF-8.
            return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(path).Substring(1)));
        }
    }
}
