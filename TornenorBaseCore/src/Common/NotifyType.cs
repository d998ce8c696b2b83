/*
 * More notification texts; each value equals its constant name.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 界面间通知的消息文本.
    /// </summary>
    public class NotifyType
    {
        public const string ED_LINK_MI = "ED_LINK_MI";
        public const string LINK_MI_BACK = "LINK_MI_BACK";
    }
}
