namespace Tornenor.Indicator.Core
{
    /// <summary>
    /// Drawing style for an output series, chosen per output through IndicatorOut.
    /// </summary>
    public enum IndicatorSharp
    {
        Line,       //折线
        ZeroVLines, //零轴向上下两边延伸的柱状图
        CandleLine, //K线
        VLines,     //柱状图
        MaLine,      // 最高值最低值，和以收盘价为输入的移动平均曲线
    }
}
