/*
 * A reversible text encoding: each ASCII byte of the text is multiplied by the key byte at the
 * same position, with the key repeated cyclically, and the products are joined by commas. For
 * example, "AB" with key "b" gives 65*98 and 66*98, which is "6370,6468". Decode splits on commas
 * and divides by the same key bytes.
 */
using System;
using System.Text;
using TELVAREN.License.Activater.Activation;

namespace TELVAREN.License.Activater.Utils
{
    class CEncryption
    {
        /// <summary>
        /// Empty text returns ""; a non-empty text with an empty key throws
        /// IndexOutOfRangeException at baKey[0].
        /// </summary>
        public static string Encode(string text, string key)
        {
            ASCIIEncoding AE = new ASCIIEncoding();
            byte[] baText = AE.GetBytes(text);
            byte[] baKey = AE.GetBytes(key);
            string buffer = "";
            if (baText.Length > 0)
            {
                int keycounter = 0;
                for (int i = 0; i < baText.Length; i++)
                {
                    // Wraps the key index, so a key of length n repeats every n characters.
                    if (keycounter >= baKey.Length) keycounter = 0;
                    if (i != 0) buffer += ",";
                    int toAppend = (int)baText[i] * (int)baKey[keycounter];
                    buffer += toAppend.ToString();
                    keycounter++;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Each comma-separated part must be an integer; Convert.ToInt32("") throws, so decoding ""
        /// raises FormatException.
        /// </summary>
        public static string Decode(string text, string key)
        {
            ASCIIEncoding AE = new ASCIIEncoding();
            byte[] baKey = AE.GetBytes(key);

            String decryptedText = "";
            char[] seperator = { ',' };
            String[] encryptedNumbers = text.Split(seperator);
            int keyCounter = 0;
            for (int i = 0; i < encryptedNumbers.Length; i++)
            {
                if (keyCounter >= baKey.Length) keyCounter = 0;
                // The division is exact for output of Encode with the same key; a different key
                // gives other characters without any error.
                decryptedText += (char)(Convert.ToInt32(encryptedNumbers[i]) / baKey[keyCounter]);
                keyCounter++;
            }

            return decryptedText;
        }
    }
}
