using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TELVAREN.WPF.Controls
{
    public static class LangSource
    {
        public static readonly CultureInfo Culture = CultureInfo.CurrentUICulture;
        private static readonly ResourceManager ResMan = new ResourceManager("TELVAREN.WPF.Controls.Lang", Assembly.GetExecutingAssembly());

        public static String Get(string key)
        {
            try
            {
                return ResMan.GetString(key, Culture) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
