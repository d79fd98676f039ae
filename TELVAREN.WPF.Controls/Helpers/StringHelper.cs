/*
 * Round-trips text through UTF-8 bytes and Base64; decoding invalid Base64 throws FormatException.
 */
using System;
using System.Text;

namespace TELVAREN.WPF.Controls.Helpers
{
    public static class StringHelper
    {
        public static string EncodeTo64(string toEncode)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(toEncode));
        }

        public static string DecodeFrom64(string encodedData)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encodedData));
        }
    }
}
