/*
 * Reads the stock variant of the 112-byte snapshot: after the shared 24 bytes come five buy
 * levels, five sell levels and the lot size. The base constructor handles the shared fields and
 * the span check. This constructor then fills four parallel five-element arrays, where index i of
 * a price array pairs with index i of its count array.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Realtime
{
    /// <summary>
    /// 个股快照, 112 字节: 公共 24 字节 (见 AbstractRealTimeData), 5 组 {u32 买价, u32 买量} (买一在前),
    /// 5 组 {u32 卖价, u32 卖量} (卖一在前), u32 Hand(每手股数), 4 字节保留.
    /// </summary>
    public class HSStockRealTimeData : AbstractRealTimeData
    {
        public HSStockRealTimeData(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
            // offset is a value parameter, so the base constructor's reads did not move it; the 24
            // shared bytes must be skipped here.
            offset += 24;
            BuyPrices = new uint[5];
            BuyCounts = new uint[5];
            SellPrices = new uint[5];
            SellCounts = new uint[5];
            // Each level is a price followed by its volume, 8 bytes. Buys fill offset+24 to
            // offset+63 and sells fill offset+64 to offset+103. Hand is at offset+104, so the last
            // 4 of the 112 bytes are never read.
            for (int i = 0; i < 5; i++)
            {
                BuyPrices[i] = buffer.GetUInt32(ref offset);
                BuyCounts[i] = buffer.GetUInt32(ref offset);
            }
            for (int i = 0; i < 5; i++)
            {
                SellPrices[i] = buffer.GetUInt32(ref offset);
                SellCounts[i] = buffer.GetUInt32(ref offset);
            }
            Hand = buffer.GetUInt32(ref offset);
        }

        public uint[] BuyPrices { get; private set; }

        public uint[] BuyCounts { get; private set; }

        public uint[] SellPrices { get; private set; }

        public uint[] SellCounts { get; private set; }

        public uint Hand { get; private set; }
    }
}
