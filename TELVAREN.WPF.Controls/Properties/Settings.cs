using System.Configuration;

namespace TELVAREN.WPF.Controls.Properties
{
    /// <summary>
    /// User settings: stream URL and key per platform
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One synchronized instance is shared by all callers, so reads and writes through Default
        /// are serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// User-scoped settings are stored per Windows user and persist only after Save. The string
        /// key must match the property name. The empty default makes an unset value read as ""
        /// rather than null.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string YTStreamURL
        {
            get { return (string)this["YTStreamURL"]; }
            set { this["YTStreamURL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string YTStreamKey
        {
            get { return (string)this["YTStreamKey"]; }
            set { this["YTStreamKey"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FBStreamURL
        {
            get { return (string)this["FBStreamURL"]; }
            set { this["FBStreamURL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FBStreamKey
        {
            get { return (string)this["FBStreamKey"]; }
            set { this["FBStreamKey"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CustomStreamURL
        {
            get { return (string)this["CustomStreamURL"]; }
            set { this["CustomStreamURL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string CustomStreamKey
        {
            get { return (string)this["CustomStreamKey"]; }
            set { this["CustomStreamKey"] = value; }
        }
    }
}
