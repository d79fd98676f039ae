/*
 * Converts strings to and from Base64 through ASCII, so non-ASCII characters become '?' when
 * encoding. DecodeFrom64 throws FormatException on input that is not valid Base64.
 */
using System;
using System.Text;

namespace TELVAREN.License.Activater.Utils
{
    class Base64Encoding
    {
        public static string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes
                  = System.Text.Encoding.ASCII.GetBytes(toEncode);
            string returnValue
                  = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        public static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes
                = System.Convert.FromBase64String(encodedData);
            string returnValue =
               System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
            return returnValue;
        }
    }
}
