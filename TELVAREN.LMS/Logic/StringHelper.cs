/*
 * Helpers for file names: strip characters the file system forbids, and hash text to a lowercase
 * MD5 hex string.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TELVAREN.LMS.Logic
{
    public static class StringHelper
    {
        public static string StripForFileSystem(string text)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            // For example 'a:b?c' becomes 'abc'.
            return new string(text.Where(c => !invalid.Contains(c)).ToArray());
        }

        public static string EncodeToMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Two hex digits per byte give a 32-character string.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
