namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 逐笔成交查找应答 (0x060C), 包体与 AnsStockTick 相同.
    /// </summary>
    public class AnsTransSearch : AnsStockTick
    {
        public AnsTransSearch(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }
    }
}
