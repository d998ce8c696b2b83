namespace Tornenor.Base.Common
{
    /// <summary>
    /// 买卖方向.
    /// </summary>
    public enum BuyOrSell
    {
        Buy,
        Sell
    }
}
