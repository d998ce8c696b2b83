namespace Tornenor.Base.Common
{
    /// <summary>
    /// 询问证券是否在自选股中.
    /// </summary>
    public delegate bool PortfolioDelegate(string symbol);
}
