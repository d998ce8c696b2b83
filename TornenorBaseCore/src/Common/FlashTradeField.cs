/*
 * Value type, so each copy holds its own direction, symbol and price string.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 闪电下单的消息数据: 方向, 证券代码和可选的委托价格.
    /// </summary>
    public struct FlashTradeField
    {
        public BuyOrSell Direction { get; set; }

        public string Symbol { get; set; }

        public string Price { get; set; }
    }
}
