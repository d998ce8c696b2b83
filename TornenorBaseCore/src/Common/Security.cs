using System;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// 证券的静态信息和最新行情.
    /// </summary>
    public class Security
    {
        public string Code { get; set; }

        public string StockName { get; set; }

        /// <summary>
        /// 名称的拼音首字母, 供键盘精灵检索
        /// </summary>
        public string StockPinyin { get; set; }

        /// <summary>
        /// 证券类型, 取 MarketType 中的值
        /// </summary>
        public ushort CodeType { get; set; }

        public double PrevClose { get; set; }

        /// <summary>
        /// 涨停价
        /// </summary>
        public double UpPrice { get; set; }

        /// <summary>
        /// 跌停价
        /// </summary>
        public double DownPrice { get; set; }

        /// <summary>
        /// 价格的小数位数
        /// </summary>
        public int Decimals { get; set; }

        /// <summary>
        /// 流通股本
        /// </summary>
        public double CurrencyShare { get; set; }

        /// <summary>
        /// 总股本
        /// </summary>
        public double TotalShare { get; set; }

        /// <summary>
        /// 五日平均每分钟成交量(手), 用于量比
        /// </summary>
        public int FiveDayVol { get; set; }

        /// <summary>
        /// 最小价格变动单位, 即价格最后一位小数的 1, 如两位小数为 0.01
        /// </summary>
        public double PriceChangeUnit
        {
            get { return Math.Pow(10, -Decimals); }
        }

        public Tick CurrentTick { get; set; }

        public bool IsIndex()
        {
            return CodeType == MarketType.Index;
        }

        public bool IsSingleProduct()
        {
            return CodeType == MarketType.Sp;
        }
    }
}
