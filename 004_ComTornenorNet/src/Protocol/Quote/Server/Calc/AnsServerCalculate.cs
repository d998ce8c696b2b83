/*
 * Reads a server calculation answer: a 16-bit count, two reserved bytes, then that many fixed-size
 * ServerCalcData records.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Server.Calc
{
    /// <summary>
    /// 服务器计算数据应答 (0x0207), 包体: i16 个数, i16 保留, ServerCalcData × 个数.
    /// </summary>
    public class AnsServerCalculate : QuoteAnswerData
    {
        public AnsServerCalculate(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            Size = buffer.GetInt16(ref offset);
            // Skips the reserved bytes, so records begin 4 bytes past the original offset.
            offset += 2;
            Data = new List<ServerCalcData>();
            // Record i starts at the original offset + 4 + i × ServerCalcData.LENGTH. A zero or
            // negative Size leaves Data empty, not null.
            for (int i = 0; i < Size; i++)
            {
                Data.Add(new ServerCalcData(buffer, offset));
                offset += ServerCalcData.LENGTH;
            }
        }

        public short Size { get; private set; }

        public List<ServerCalcData> Data { get; private set; }
    }
}
