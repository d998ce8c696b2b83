/*
 * Combo box item pairing shown text with a separate value. ToString returns the display's text, or
 * an empty string when the display is null, so the value itself never shows.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 下拉框项: 显示文本和取值.
    /// </summary>
    public class DisplayValuePair<TDisplay, TValue>
    {
        public DisplayValuePair(TDisplay display, TValue value)
        {
            Display = display;
            Value = value;
        }

        public TDisplay Display { get; private set; }

        public TValue Value { get; private set; }

        public override string ToString()
        {
            return Display == null ? string.Empty : Display.ToString();
        }
    }
}
