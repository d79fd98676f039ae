/*
 * Activation state lives under a per-user registry key built from KeyPrefix. There, ENTRY holds
 * the current MAC address encoded with LOCALIDKEY and CONTACTENTRY holds an encoded name. Activate
 * compares ENTRY with the current machine and, on a mismatch, calls RegisterOnline; on success it
 * writes both entries and then a file backup through ValidationBackup. IsRegistered reads the same
 * key and, when it does not match, tries to restore it from that backup, while Deactivate deletes
 * both the key and the backup. The static IsProductActivated flag is shared state set by Activate
 * and by the parameterless IsRegistered.
 */
using System;
using Microsoft.Win32;
using System.Linq;
using TELVAREN.License.Activater.Utils;
using System.Net;
using System.IO;

namespace TELVAREN.License.Activater.Activation
{
    public class Activation
    {

        /// <summary>
        /// Read once when the type initializes; the same prefix names the registry paths here and
        /// in ValidationBackup, so all of them must agree.
        /// </summary>
        public static readonly string KeyPrefix = TELVAREN.License.Activater.Utils.Globals.ENB.KeyPrefix;
        public static string AuthUrl { get { return TELVAREN.License.Activater.Utils.Globals.ENB.AuthUrl; } }

        public static readonly string LOCALIDKEY = "agjd2fef22";
        public static readonly string LOCALNAMEKEY = "Sejfa23Dgg2";

        public static readonly string CONTACTENTRY = "C";
        public static readonly string ENTRY = "SET";

        public static readonly string KEY = "SERVICE_KEY_PLACEHOLDER";
        public static readonly string DELIMITER = "lmmlccg789";

        public static bool IsProductActivated = false;

        /// <summary>
        /// Every stored, compared and sent machine id comes from this value, so changing the first
        /// network adapter makes an existing registry entry stop matching.
        /// </summary>
        public static string UniqueId
        {
            get
            {
                return InformationHelper.GetFirstMAC();
            }
        }

        /// <summary>
        /// Ativates the product based on the input code
        /// </summary>
        /// <param name="code">input code</param>
        /// <returns></returns>
        public static bool Activate(string code, Contact contact, string version, WebProxy proxy)
        {
            // Get the registry key
            RegistryKey RKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\Prefs\\Reg\\yk");

            // "0" is the default for a missing value; a present value that differs from the
            // encoded current id also leads to online registration.
            string uid = (string)RKey.GetValue(ENTRY, "0");

            if (uid == "0" || !(uid.Equals(CEncryption.Encode(UniqueId, LOCALIDKEY))))
            {
                if (RegisterOnline(code, contact, version, proxy))
                {
                    // These two writes must come before ValidationBackup.Setup, because Setup
                    // reads CONTACTENTRY back from the registry to build its file.
                    RKey.SetValue(ENTRY, CEncryption.Encode(UniqueId, LOCALIDKEY));
                    // The username, not Orga, is stored here, and IsRegistered later returns it
                    // decoded as its organization.
                    RKey.SetValue(CONTACTENTRY, CEncryption.Encode(contact.Username, LOCALNAMEKEY));
                    ValidationBackup.Setup();
                }
                else
                {//Registration Failed...
                    RKey.Close();
                    return false;
                }
            }
            RKey.Close();
            IsProductActivated = true;

            return true;

        }

        /// <summary>
        /// Counts characters that int.Parse rejects, which are those that are not decimal digits;
        /// for example "a1b2" gives 2 and "" gives 0.
        /// </summary>
        public int CountChars(string str)
        {
            int count = 0;
            for (int i = 0; i < str.Length; i++)
            {
                try
                {
                    int.Parse("" + str[i]);
                }
                catch
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Checks if the product is registered on this machine
        /// </summary>
        /// <returns>True if it's registered</returns>
        public static bool IsRegistered()
        {
            string name;
            // The decoded name is discarded; only the result updates the shared flag.
            IsProductActivated = IsRegistered(out name);

            return IsProductActivated;
        }

        public static bool IsRegistered(out string organization)
        {
            // Stays empty when no contact entry exists or when the stored one is empty.
            organization = "";
            try
            {
                RegistryKey RKey =
                    Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\Prefs\\Reg\\yk");


                string uid = (string)RKey.GetValue(ENTRY, "0");
                string orga_enc = (string)RKey.GetValue(CONTACTENTRY, "");

                if (!String.IsNullOrEmpty(orga_enc))
                    organization = CEncryption.Decode(orga_enc, LOCALNAMEKEY);

                // On a missing or mismatched id, the file backup is the only way back to true;
                // ActivateFromSetup rewrites the registry entries when it succeeds.
                if (uid == "0" || !(uid.Equals(CEncryption.Encode(UniqueId, LOCALIDKEY))))
                {
                    if (ValidationBackup.ActivateFromSetup())
                    {
                        return true;
                    }
                    else return false;
                }
                else
                {
                    // The registry is valid but the backup file is gone, so the backup is
                    // recreated from the registry.
                    if (!File.Exists(ValidationBackup.RegPath))
                        ValidationBackup.Setup();

                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception here, such as malformed stored data that Decode cannot parse, ends
                // the process with exit code 0; the return after it never runs but is needed to
                // compile.
                Console.WriteLine("[License Control] " + e.Message + "\n" + e.StackTrace);
                Environment.Exit(0);
                return false;

            }
        }

        /// <summary>
        /// Checks the given Code online
        /// </summary>        
        /// <param name="code">Activation Code</param>
        /// <returns></returns>
        public static bool RegisterOnline(string code, Contact contact, string version, WebProxy proxy)
        {
            // Null, empty and codes shorter than three characters fail without any network
            // traffic.
            if (String.IsNullOrEmpty(code))
                return false;

            if (code.Length < 3)
                return false;

            // A code equal to the encoded machine id is accepted offline.
            if (CEncryption.Encode(UniqueId, LOCALIDKEY).Equals(code))
            {
                return true;
            }

            try
            {


                // The payload joins, with DELIMITER, a tag, the machine id, the code, the version,
                // the four contact fields, an empty field and the MAC again. It is encoded with
                // KEY, posted as field v, and given a 10000 ms timeout.
                string htmlResult = WebHelper.SendHtmlRequest(AuthUrl,
                                                              "v=" + CEncryption.Encode("REQUEST_TAG_PLACEHOLDER" + DELIMITER + UniqueId
                                                                              + DELIMITER + code + DELIMITER + version  + DELIMITER + contact.ToParamString(DELIMITER)
                                                                               + DELIMITER + DELIMITER
                                                                               + InformationHelper.GetFirstMAC(), KEY), proxy, 10000);

                // Network failures arrive as an ApplicationException from SendHtmlRequest and are
                // handled by the catch below; an empty body is a plain rejection.
                if (String.IsNullOrEmpty(htmlResult))
                    return false;

                string[] sep = { ";" };

                // Only the first non-empty field before a semicolon is checked, and it passes if
                // it contains the expected encoded token anywhere.
                string[] content = htmlResult.Split(sep, StringSplitOptions.RemoveEmptyEntries);

                if (content.Length > 0 && content[0].Contains(CEncryption.Encode("RESPONSE_TOKEN_PLACEHOLDER", "RESPONSE_KEY_PLACEHOLDER")))
                {
                    return true;
                }

                return false;
            }
            catch (Exception g)
            {
                Console.WriteLine("[License Control] Error: " + g.Message);
                Console.WriteLine(g.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// deactivates the product
        /// </summary>
        public static void Deactivate()
        {
            try
            {
                // If deleting the key throws, for example because it does not exist, RemoveSetup
                // is skipped, and the exception is swallowed.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\" + KeyPrefix + "\\Prefs\\Reg\\yk");
                ValidationBackup.RemoveSetup();
            }
            catch { }
        }
    }

    public class Contact
    {
        public string Username { get; set; }
        public string Orga { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Fields go in the fixed order Username, Orga, Tel, Email; a null property adds nothing,
        /// so its slot is empty but the delimiters remain.
        /// </summary>
        public string ToParamString(string delimiter)
        {
            return Username + delimiter + Orga + delimiter + Tel + delimiter + Email;
        }
    }
}
