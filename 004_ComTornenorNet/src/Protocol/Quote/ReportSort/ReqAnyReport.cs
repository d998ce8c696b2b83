/*
 * Builds a ranking request body: five settings, a code count, then each added code. Set the
 * properties and call AddReportData before GetBytes; Length reflects the codes added so far, and
 * GetBytes sizes its array from it.
 */
using System.Collections.Generic;

namespace Com.Tornenor.Net.Protocol.Quote.ReportSort
{
    /// <summary>
    /// 排名请求, 小端: u16 MarketType, i16 Begin, i16 Count, i16 ColumnId, i16 Order (1 升序, 0 降序),
    /// i16 代码个数, 然后 CodeInfo × 代码个数 (MarketType 为自选时指定的代码).
    /// </summary>
    public class ReqAnyReport : IQuoteRequest
    {
        private readonly List<CodeInfo> _codes = new List<CodeInfo>();

        public ushort MarketType { get; set; }

        public short Begin { get; set; }

        public short Count { get; set; }

        public short ColumnId { get; set; }

        public short Order { get; set; }

        public void AddReportData(CodeInfo codeInfo)
        {
            _codes.Add(codeInfo);
        }

        public int Length
        {
            // Six 2-byte fields make 12 bytes; with 3 codes the body is 12 + 3 × CodeInfo.LENGTH.
            get { return 12 + _codes.Count * CodeInfo.LENGTH; }
        }

        public byte[] GetBytes()
        {
            var buffer = new byte[Length];
            int offset = 0;
            MarketType.CopyTo(buffer, ref offset);
            Begin.CopyTo(buffer, ref offset);
            Count.CopyTo(buffer, ref offset);
            ColumnId.CopyTo(buffer, ref offset);
            Order.CopyTo(buffer, ref offset);
            ((short)_codes.Count).CopyTo(buffer, ref offset);
            foreach (var code in _codes)
            {
                // A null entry still counts in the code count and takes a slot. The slot keeps the
                // new array's zero bytes, so later codes stay aligned.
                if (code != null)
                {
                    code.GetBytes().CopyTo(buffer, ref offset);
                }
                else
                {
                    offset += CodeInfo.LENGTH;
                }
            }
            return buffer;
        }
    }
}
