/*
 * User-scoped settings persisted by ApplicationSettingsBase. Each property reads and writes the
 * base indexer under its own name and falls back to its DefaultSettingValue text until a value is
 * saved. Default is one synchronized instance shared by the process, so access through it is
 * serialized. Changes reach the user configuration file only after Save is called on that
 * instance.
 */
using System.Configuration;

namespace Tornenor.Base.Properties
{
    /// <summary>
    /// 框架的用户设置, 保存在用户配置文件中.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        /// <summary>
        /// 客户端版本类型, 与 AppType/Define.APP_TYPE_* 比较
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("OrderSp")]
        public string AppType
        {
            // The indexer key must match the property name exactly; an unknown name makes the
            // indexer throw for a missing setting property.
            get { return (string)this["AppType"]; }
            set { this["AppType"] = value; }
        }

        /// <summary>
        /// 最近连接成功的交易站点名
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultTradeSite
        {
            get { return (string)this["DefaultTradeSite"]; }
            set { this["DefaultTradeSite"] = value; }
        }

        /// <summary>
        /// 最近连接成功的公共站点名
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultCommonSite
        {
            get { return (string)this["DefaultCommonSite"]; }
            set { this["DefaultCommonSite"] = value; }
        }

        /// <summary>
        /// 行情站点名
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultQuoteSite
        {
            get { return (string)this["DefaultQuoteSite"]; }
            set { this["DefaultQuoteSite"] = value; }
        }

        /// <summary>
        /// 单品行情站点名
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultQuoteSpSite
        {
            get { return (string)this["DefaultQuoteSpSite"]; }
            set { this["DefaultQuoteSpSite"] = value; }
        }

        /// <summary>
        /// 界面语言
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("zh-CN")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// 升级清单的地址(http/https 或文件路径), 为空时不检查升级
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UpdateManifestUrl
        {
            // A blank or whitespace-only value makes CheckUpdate.DoCheck log a warning and skip
            // the check.
            get { return (string)this["UpdateManifestUrl"]; }
            set { this["UpdateManifestUrl"] = value; }
        }

        /// <summary>
        /// 新版本首次运行时为 true, 用于从旧版本迁移设置
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            // The default text "True" is converted to the declared bool type, so the unboxing cast
            // succeeds even before anything is saved.
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }
    }
}
