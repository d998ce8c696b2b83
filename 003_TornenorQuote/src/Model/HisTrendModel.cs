/*
 * Holds one historical record of a security as a struct of plain auto-properties with no change
 * notification. Most figures are strings, while Date, LastPrice, CurIndex and TotalCount are
 * numeric. Because it is a value type, every assignment copies it, so editing a copy leaves the
 * original unchanged.
 */
namespace Tornenor.Quote.Model
{
    /// <summary>
    /// 历史趋势数据模型类
    /// </summary>
    public struct HisTrendModel
    {
        public string Code { get; set; }
        public long Date { get; set; }
        public string DateShow { get; set; }
        public string OpenPrice { get; set; }
        public string MaxPrice { get; set; }
        public string MinPrice { get; set; }
        public string ClosePrice { get; set; }
        public string TotalHand { get; set; }
        public string TotalMoney { get; set; }
        public string RisePer { get; set; }
        public string AmplitudePer { get; set; }
        public string HuanShou { get; set; }
        public double LastPrice { get; set; }
        public int CurIndex { get; set; }
        public int TotalCount { get; set; }
    }
}
