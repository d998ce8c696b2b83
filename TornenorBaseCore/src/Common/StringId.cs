/*
 * Resource keys whose values equal their own names; CoreResource.GetString returns the key
 * unchanged when no string matches.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 字符串资源键.
    /// </summary>
    public class StringId
    {
        public const string IDS_SUGGEST_SUSESS = "IDS_SUGGEST_SUSESS";
        public const string IDS_TRADE = "IDS_TRADE";
        public const string IDS_UNKNOWN = "IDS_UNKNOWN";
    }
}
