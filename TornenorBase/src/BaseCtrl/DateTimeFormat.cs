namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// DateTimePickerEx 的显示格式
    /// </summary>
    public enum DateTimeFormat
    {
        /// <summary>
        /// 当前区域的短日期格式
        /// </summary>
        ShortDate,

        /// <summary>
        /// 按 FormatString 显示
        /// </summary>
        Custom
    }
}
