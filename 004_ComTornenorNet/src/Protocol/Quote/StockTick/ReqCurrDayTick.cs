/*
 * Builds the body of a per-price tick request for one code: the code, then Minute, Offset and
 * Count as 16-bit values, padded to CodeInfo.LENGTH + 8 bytes.
 */
namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 当日分价成交请求, 16 字节: CodeInfo, i16 Minute, i16 Offset, i16 Count, 2 字节保留.
    /// </summary>
    public class ReqCurrDayTick : SingleCodeRequest
    {
        public ReqCurrDayTick(CodeInfo codeInfo)
        {
            CodeInfo = codeInfo;
        }

        public short Minute { get; set; }

        public short Offset { get; set; }

        public short Count { get; set; }

        public override int Length
        {
            // Three 2-byte fields plus 2 padding bytes; the padding is never written and stays
            // zero.
            get { return CodeInfo.LENGTH + 8; }
        }

        public override byte[] GetBytes()
        {
            var buffer = new byte[Length];
            int offset = 0;
            // CodeInfo must be non-null, as given to the constructor, or this call throws.
            CodeInfo.GetBytes().CopyTo(buffer, ref offset);
            Minute.CopyTo(buffer, ref offset);
            Offset.CopyTo(buffer, ref offset);
            Count.CopyTo(buffer, ref offset);
            return buffer;
        }
    }
}
