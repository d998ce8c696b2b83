/*
 * Key strings whose values repeat their own names, except ACTION_INQUIRY_MSG, which adds a {0}
 * format placeholder after the name.
 */
namespace WelreTro.Resource
{
    /// <summary>
    /// 撤单确认框的文字; WARNING_CAPTION 为资源键.
    /// </summary>
    public class StringResource
    {
        public const string INQUIRY_MSG = "INQUIRY_MSG";
        public const string INQUIRY_CAPTION = "INQUIRY_CAPTION";
        public const string EMPTY_SELECT_MSG = "EMPTY_SELECT_MSG";
        public const string ACTION_INQUIRY_MSG = "ACTION_INQUIRY_MSG {0}";
        public const string WARNING_CAPTION = "WARNING_CAPTION";
    }
}
