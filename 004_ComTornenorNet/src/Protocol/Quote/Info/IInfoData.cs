namespace Com.Tornenor.Net.Protocol.Quote.Info
{
    /// <summary>
    /// 资讯应答的数据部分.
    /// </summary>
    public interface IInfoData
    {
    }
}
