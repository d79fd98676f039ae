/*
 * Lazily created single settings object holding the brand chosen in configuration.
 */
using System;
using System.Configuration;

namespace TELVAREN.QUATELOR.ScratchPad
{
    /// <summary>
    /// Program settings read from the application configuration (appSetting "Brand").
    /// </summary>
    public class ConfigurationSettings
    {
        private static ConfigurationSettings instance;

        public IntelliSpace_Brand CurrentBrand { get; private set; }

        private ConfigurationSettings()
        {
            IntelliSpace_Brand brand;
            // Parsing ignores case, so "telvaren" matches; a missing or unknown value falls back
            // to TELVAREN.
            if (!Enum.TryParse(ConfigurationManager.AppSettings["Brand"], true, out brand))
                brand = IntelliSpace_Brand.TELVAREN;
            CurrentBrand = brand;
        }

        public static ConfigurationSettings GetInstance()
        {
            // The first call builds the instance; later calls return the same object.
            if (instance == null)
                instance = new ConfigurationSettings();
            return instance;
        }
    }
}
