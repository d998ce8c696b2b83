namespace Tornenor.Base.Common
{
    /// <summary>
    /// 以证券代码为参数的请求或跳转.
    /// </summary>
    public delegate void SymDelegate(string symbol);
}
