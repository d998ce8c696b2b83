using System.Configuration;

namespace Tornenor.Indicator.Properties
{
    /// <summary>
    /// User settings of the indicator part.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// The saved indicator parameters as JSON, written by IndicatorConfiguration.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string IndicatorConfig
        {
            get { return (string)this["IndicatorConfig"]; }
            set { this["IndicatorConfig"] = value; }
        }
    }
}
