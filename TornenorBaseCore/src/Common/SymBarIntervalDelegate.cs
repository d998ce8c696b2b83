namespace Tornenor.Base.Common
{
    /// <summary>
    /// 以证券代码和K线周期为参数的请求或跳转.
    /// </summary>
    public delegate void SymBarIntervalDelegate(string symbol, int interval);
}
