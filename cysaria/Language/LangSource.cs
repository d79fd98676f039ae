/*
 * Looks up localized strings by key from the assembly's embedded resources for a single culture,
 * and returns an empty string if the lookup throws.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace TELVAREN.QUATELOR.ScratchPad.Language
{
    public static class LangSource
    {
        /// <summary>
        /// Captured once at type initialization, so later changes to CurrentUICulture do not affect
        /// lookups.
        /// </summary>
        public static readonly CultureInfo Culture = CultureInfo.CurrentUICulture;
        private static readonly ResourceManager ResMan = new ResourceManager("TELVAREN.QUATELOR.ScratchPad.Lang", Assembly.GetExecutingAssembly());

        public static string Get(string key)
        {
            try
            {
                return ResMan.GetString(key, Culture);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
