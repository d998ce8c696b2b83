/*
 * A named filter-chain slot holding a replaceable filter and its forwarding link.
 */
namespace Com.Tornenor.Net.Filter
{
    /// <summary>
    /// 过滤链节点.
    /// </summary>
    public interface IEntry
    {
        string Name { get; }

        IFilter Filter { get; set; }

        INextFilter NextFilter { get; }
    }
}
