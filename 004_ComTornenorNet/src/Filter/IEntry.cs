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

        void AddBefore(string name, IFilter filter);

        void AddAfter(string name, IFilter filter);

        void Replace(IFilter newFilter);

        void Remove();
    }
}
