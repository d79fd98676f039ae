/*
 * Keeps a file copy of the activation values outside the per-user registry, so a missing or
 * mismatched registry entry can be restored. Setup writes file k (Base64 of the encoded machine
 * id) and file o (Base64 of the already encoded CONTACTENTRY value). ActivateFromSetup reads them
 * back, checks the id against the current machine and rewrites ENTRY and CONTACTENTRY. RemoveSetup
 * deletes both files.
 */
using TELVAREN.License.Activater.Utils;
using Microsoft.Win32;
using System;
using System.IO;

namespace TELVAREN.License.Activater.Activation
{    
    class ValidationBackup
    {
        public static readonly string KeyPrefix = TELVAREN.License.Activater.Utils.Globals.ENB.KeyPrefix;
        /// <summary>
        /// Windows uses the common application data folder, macOS uses Library/Application Support
        /// under the personal folder, and Linux or an unknown OS uses /usr/local/share, each
        /// followed by KeyPrefix.
        /// </summary>
        public static readonly string RegDir = (OSHelper.GetCurrentOS() == OS.Windows) ?
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/" + KeyPrefix :
            (OSHelper.GetCurrentOS() == OS.OSX) ?
            Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/" + "Library/Application Support" + "/" + KeyPrefix :
            "/usr/local/share" + "/" + KeyPrefix;
        public static readonly string RegPath = RegDir + "/k";
        public static readonly string OrgaPath = RegDir + "/o";
        
        public static void Setup()
        {
            // This is the encoded form as stored in the registry, or "" when absent, so file o
            // holds Base64 of encoded text.
            string organization =
                (string)Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\Prefs\\Reg\\yk").
                GetValue(Activation.CONTACTENTRY, "");

            if (!Directory.Exists(RegDir))
            {
                Directory.CreateDirectory(RegDir);
            }
            Console.WriteLine("[Licensing Control] Writing validation backup to: "  + RegPath);
            // File.CreateText replaces an existing file, so each Setup call overwrites the
            // previous backup.
            StreamWriter sw = File.CreateText(RegPath);
            sw.WriteLine(Base64Encoding.EncodeTo64(CEncryption.Encode(Activation.UniqueId, Activation.LOCALIDKEY)));
            sw.Close();

            StreamWriter sw2 = File.CreateText(OrgaPath);
            sw2.WriteLine(Base64Encoding.EncodeTo64(organization));
            sw2.Close();
        }

        public static void RemoveSetup()
        {
            if (File.Exists(RegPath))
                File.Delete(RegPath);
            if (File.Exists(OrgaPath))
                File.Delete(OrgaPath);
        }

        public static bool ActivateFromSetup()
        {
            if (File.Exists(RegPath))
            {                
                RegistryKey RKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyPrefix + "\\Prefs\\Reg\\yk");

                TextReader tr = new StreamReader(RegPath);
                // The reverse of Setup: Base64 is removed first, then the LOCALIDKEY encoding.
                string val = Base64Encoding.DecodeFrom64(tr.ReadToEnd());
                string keyFromFile =
                   CEncryption.Decode(val, Activation.LOCALIDKEY);
                tr.Close();

                // A backup made on another machine, or under a different first MAC, decodes to a
                // different id and is refused.
                if (keyFromFile.Equals(Activation.UniqueId))
                {
                    string organization = "";
                    if (File.Exists(OrgaPath))
                    {
                        tr = new StreamReader(OrgaPath);
                        // The name is decoded here and encoded again when written, so the registry
                        // receives the same form Activate writes.
                        organization = CEncryption.Decode(Base64Encoding.DecodeFrom64(tr.ReadToEnd()),Activation.LOCALNAMEKEY);
                        tr.Close();
                    }
                    
                    // When file o is missing, CONTACTENTRY is set to the encoding of "", which is
                    // "".
                    RKey.SetValue(Activation.ENTRY, CEncryption.Encode(Activation.UniqueId, Activation.LOCALIDKEY));
                    RKey.SetValue(Activation.CONTACTENTRY, CEncryption.Encode(organization, Activation.LOCALNAMEKEY)); 
                    return true;
                }
            }
            return false;
        }
    }
}
