/*
 * A plain mutable snapshot of one security's quote: last, open, high and low prices, five bid and
 * ask levels with their sizes, and cumulative volume and turnover. It holds no logic, and each
 * field is set on its own, so whatever fills it must keep related fields consistent, such as Total
 * in shares against TotalByHand in lots with Hand shares per lot.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 证券的实时行情快照, 含五档买卖盘.
    /// </summary>
    public class Tick
    {
        public string Code { get; set; }

        /// <summary>
        /// Uses the same encoding as Security.CodeType, so it can be compared against the same
        /// MarketType values.
        /// </summary>
        public ushort CodeType { get; set; }

        public double NewPrice { get; set; }

        public double Open { get; set; }

        public double MaxPrice { get; set; }

        public double MinPrice { get; set; }

        /// <summary>
        /// BuyPrice1 to BuyPrice5 pair by index with BuyCount1 to BuyCount5; level 1 is the nearest
        /// bid.
        /// </summary>
        public double BuyPrice1 { get; set; }

        public double BuyPrice2 { get; set; }

        public double BuyPrice3 { get; set; }

        public double BuyPrice4 { get; set; }

        public double BuyPrice5 { get; set; }

        /// <summary>
        /// SellPrice1 to SellPrice5 pair by index with SellCount1 to SellCount5 in the same way.
        /// </summary>
        public double SellPrice1 { get; set; }

        public double SellPrice2 { get; set; }

        public double SellPrice3 { get; set; }

        public double SellPrice4 { get; set; }

        public double SellPrice5 { get; set; }

        /// <summary>
        /// Order sizes for the bid level with the same index; the ask sizes start at SellCount1.
        /// </summary>
        public long BuyCount1 { get; set; }

        public long BuyCount2 { get; set; }

        public long BuyCount3 { get; set; }

        public long BuyCount4 { get; set; }

        public long BuyCount5 { get; set; }

        public long SellCount1 { get; set; }

        public long SellCount2 { get; set; }

        public long SellCount3 { get; set; }

        public long SellCount4 { get; set; }

        public long SellCount5 { get; set; }

        /// <summary>
        /// 成交总量(股)
        /// </summary>
        public double Total { get; set; }

        /// <summary>
        /// 成交金额
        /// </summary>
        public double TotalAmount { get; set; }

        /// <summary>
        /// 成交总量(手)
        /// </summary>
        public long TotalByHand { get; set; }

        /// <summary>
        /// 现手
        /// </summary>
        public long CurrentByHand { get; set; }

        /// <summary>
        /// 每手股数
        /// </summary>
        public int Hand { get; set; }

        /// <summary>
        /// 距开盘的分钟数
        /// </summary>
        public int Time { get; set; }
    }
}
