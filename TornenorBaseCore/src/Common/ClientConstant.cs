/*
 * Notification texts for focusing a price or a symbol; each value equals its own name.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 界面间通知的消息文本.
    /// </summary>
    public class ClientConstant
    {
        public const string NOTIFY_FOCUS_PRICE = "NOTIFY_FOCUS_PRICE";
        public const string NOTIFY_FOCUS_SYMBOL = "NOTIFY_FOCUS_SYMBOL";
    }
}
