namespace Tornenor.Base.Common
{
    /// <summary>
    /// 图形子类型, 名称用作菜单项的键.
    /// </summary>
    public enum SubType
    {
        GraphicTrend,
        GraphicCandle,
        GraphicOhlc,
        GraphicLine
    }
}
