/*
 * Builds the body of a request for one code's latest ticks: the code followed by a 32-bit Count.
 */
namespace Com.Tornenor.Net.Protocol.Quote.StockTick
{
    /// <summary>
    /// 最近若干笔成交请求, 12 字节: CodeInfo, i32 Count.
    /// </summary>
    public class ReqLimitTick : SingleCodeRequest
    {
        public ReqLimitTick(CodeInfo codeInfo)
        {
            CodeInfo = codeInfo;
        }

        public int Count { get; set; }

        public override int Length
        {
            // Only the 4-byte Count follows the code.
            get { return CodeInfo.LENGTH + 4; }
        }

        public override byte[] GetBytes()
        {
            var buffer = new byte[Length];
            int offset = 0;
            CodeInfo.GetBytes().CopyTo(buffer, ref offset);
            Count.CopyTo(buffer, ref offset);
            return buffer;
        }
    }
}
