/*
 * Reads one per-code calculation record: the code followed by three 32-bit values, the up price,
 * the down price and the five-day volume.
 */
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Server.Calc
{
    /// <summary>
    /// 一个代码的服务器计算数据, 20 字节: CodeInfo, u32 UpPrice(涨停价), u32 DownPrice(跌停价),
    /// u32 FiveDayVol(五日每分钟均量).
    /// </summary>
    public class ServerCalcData
    {
        /// <summary>
        /// Three 4-byte values follow the code, so the record is 12 bytes longer than CodeInfo.
        /// </summary>
        public const int LENGTH = CodeInfo.LENGTH + 12;

        public ServerCalcData(byte[] buffer, int offset = 0)
        {
            // The whole record span goes to CheckBuffer before CodeInfo parses its own part.
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            CodeInfo = new CodeInfo(buffer, offset);
            offset += CodeInfo.LENGTH;
            UpPrice = buffer.GetUInt32(ref offset);
            DownPrice = buffer.GetUInt32(ref offset);
            FiveDayVol = buffer.GetUInt32(ref offset);
        }

        public CodeInfo CodeInfo { get; private set; }

        public uint UpPrice { get; private set; }

        public uint DownPrice { get; private set; }

        public uint FiveDayVol { get; private set; }
    }
}
