/*
 * String constants for client edition names; each value equals its constant name, so comparisons
 * are plain string matches.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 客户端版本类型, 与 Settings.AppType 比较.
    /// </summary>
    public class AppType
    {
        public const string ClientBbank = "ClientBbank";
        public const string ClientCash = "ClientCash";
        public const string WindowsPhone = "WindowsPhone";
        public const string WindowsStore = "WindowsStore";
    }
}
