/*
 * Resource keys for order entry hints and messages; each value is the same as its constant name,
 * so resources are looked up under that exact text.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 委托界面提示的字符串资源键.
    /// </summary>
    public class EnumLocalKeys
    {
        public const string EORDER_ORDER_VOLUME_IS_WRONG = "EORDER_ORDER_VOLUME_IS_WRONG";
        public const string EORDER_PRICE_IS_NUMBER = "EORDER_PRICE_IS_NUMBER";
        public const string EORDER_PRICE_IS_UPDWON = "EORDER_PRICE_IS_UPDWON";
        public const string TITLE_HINT_ERROR = "TITLE_HINT_ERROR";
        public const string UIMessageFlash = "UIMessageFlash";
    }
}
