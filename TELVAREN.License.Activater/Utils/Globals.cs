/*
 * Picks the licensing server address and the registry and folder prefix for one of four product
 * builds, chosen by the fixed private flags below. Both properties test the flags in the same
 * order, so with several flags true the EINSNOTE build wins. With no flag set, both return "".
 */
namespace TELVAREN.License.Activater.Utils
{
    public class Globals
    {
        public static class ENB
        {
            /// <summary>
            /// Exactly one of these is meant to select the build; they are not changed anywhere in
            /// this class.
            /// </summary>
            private static bool ISPACE_APP_BUILD = false;
            private static bool EINSNOTE_APP_BUILD = true;
            private static bool AIRMIND_APP_BUILD = false;
            private static bool KTPLUS_APP_BUILD = false;
            // licence server address: appSettings "LicenseAuthUrl", else the build's address
            public static string AuthUrlSetting = System.Configuration.ConfigurationManager.AppSettings["LicenseAuthUrl"];
            /// <summary>
            /// A non-empty LicenseAuthUrl setting, read once at type initialization, overrides
            /// every build address.
            /// </summary>
            public static string AuthUrl
            {
                get
                {
                    if (!string.IsNullOrEmpty(AuthUrlSetting))
                    {
                        return AuthUrlSetting;
                    }
                    if (EINSNOTE_APP_BUILD)
                    {
                        return "https://www.licensing.example/EyeRIS_reg/EinsNotebook_reg.php";
                    }
                    else if(KTPLUS_APP_BUILD)
                    {
                        return "https://www.licensing.example/EyeRIS_reg/WelvitorTeachTplus_reg.php";
                    }
                    else if (AIRMIND_APP_BUILD)
                    {
                        return "https://www.licensing.example/EyeRIS_reg/AirmindFlow_reg.php";
                    }
                    else if (ISPACE_APP_BUILD)
                    {
                        return "https://www.licensing.example/EyeRIS_reg/EyeRIS_reg5.php";
                    }
                    return "";
                }
            }

            /// <summary>
            /// Used in every registry path and in the backup directory, so changing it makes
            /// existing activation data invisible to the program.
            /// </summary>
            public static string KeyPrefix
            {
                get
                {
                    if (EINSNOTE_APP_BUILD)
                    {
                        return "ENB";
                    }
                    else if (KTPLUS_APP_BUILD)
                    {
                        return "KTP";
                    }
                    else if (AIRMIND_APP_BUILD)
                    {
                        return "AMF";
                    }
                    else if (ISPACE_APP_BUILD)
                    {
                        return "ER";
                    }
                    return "";
                }
            }
        }
    }
}
