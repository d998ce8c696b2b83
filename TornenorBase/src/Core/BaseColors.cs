/*
 * Key names for theme brushes and a lookup that returns them as Brush.
 */
using System.Windows.Media;

namespace Tornenor.Base.Core
{
    /// <summary>
    /// 主题画刷：键为当前主题（应用程序资源）中的画刷名
    /// </summary>
    public static class BaseColors
    {
        public const string QuoteBackground = "QuoteBackground";
        public const string QuoteBorder = "QuoteBorder";
        public const string QuoteField = "QuoteField";
        public const string TradeInput = "TradeInput";
        public const string TradeInputBg = "TradeInputBg";

        /// <summary>
        /// 当前主题中名为 key 的画刷，没有时为 null
        /// </summary>
        public static Brush GetBrush(string key)
        {
            // The 'as' cast returns null for a missing key and for a resource that isn't a Brush,
            // such as a Color.
            return CoreResource.FindRsource(key) as Brush;
        }
    }
}
