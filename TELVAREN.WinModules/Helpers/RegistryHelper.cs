/*
 * Stores a serial number and an organisation name as encrypted values under one current-user
 * registry key, and reads them back decrypted. Each save creates the key if needed, encrypts
 * through EncryptKey and flushes. Each getter returns an empty string when the key or the value is
 * missing or empty; otherwise it passes the stored text to DecryptKey.
 */
using Microsoft.Win32;
using Rijndael256;

namespace TELVAREN.Utils.Helpers
{
    public class RegistryHelper
    {
        public static void SaveProductSerialNo(string serialNo)
        {
            var key = Registry.CurrentUser.CreateSubKey("Software\\WelvitorTeach\\TutorPlus\\Ex");
            // key.Name holds the full path starting with HKEY_CURRENT_USER, so Registry.SetValue
            // writes into the subkey just created.
            Registry.SetValue(key.Name, "psn", EncryptKey(serialNo));
            key.Flush();
        }

        public static string GetProductSerialNo()
        {
            var key = Registry.CurrentUser.OpenSubKey("Software\\WelvitorTeach\\TutorPlus\\Ex");
            if (key == null)
            {
                return "";
            }

            string serialNo = (string)Registry.GetValue(key.Name, "psn", "");
            if (!string.IsNullOrEmpty(serialNo))
            {
                return DecryptKey(serialNo);
            }
            return "";
        }

        public static void SaveOrgName(string orgName)
        {
            var key = Registry.CurrentUser.CreateSubKey("Software\\WelvitorTeach\\TutorPlus\\Ex");
            Registry.SetValue(key.Name, "ron", EncryptKey(orgName));
            key.Flush();
        }

        public static string GetOrgName()
        {
            var key = Registry.CurrentUser.OpenSubKey("Software\\WelvitorTeach\\TutorPlus\\Ex");
            if (key == null)
            {
                return "";
            }
            string orgName = (string)Registry.GetValue(key.Name, "ron", "");
            if (!string.IsNullOrEmpty(orgName))
            {
                return DecryptKey(orgName);
            }
            return "";
        }

        public static string EncryptKey(string tuid)
        {
            // EncryptKey and DecryptKey must use the same passphrase and key size, or values saved
            // earlier no longer decrypt.
            var KEY = "REPLACE_WITH_ENCRYPTION_KEY";
            return RijndaelEtM.Encrypt(tuid, KEY, KeySize.Aes256);
        }

        public static string DecryptKey(string input)
        {
            var KEY = "REPLACE_WITH_ENCRYPTION_KEY";
            return RijndaelEtM.Decrypt(input, KEY, KeySize.Aes256);
        }
    }
}
