/*
 * Value type like FlashTradeField, but with no price.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 快速交易的消息数据: 方向和证券代码.
    /// </summary>
    public struct QuickTradeField
    {
        public BuyOrSell Direction { get; set; }

        public string Symbol { get; set; }
    }
}
