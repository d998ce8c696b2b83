namespace Com.Tornenor.Net.Filter
{
    /// <summary>
    /// 过滤链.
    /// </summary>
    public interface IFilterChain
    {
    }
}
