/*
 * Splits a history-trend body into a 124-byte StockHistoryTrendHead, followed by as many 20-byte
 * StockCompHistoryData records as fit in the rest of the buffer.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System.Collections.Generic;

    public class HisTrendData
    {
        public HisTrendData(byte[] buffer, int offset, CodeInfo codeInfo)
        {
            HisTrendHead = new StockHistoryTrendHead(buffer, offset, codeInfo);
            offset += StockHistoryTrendHead.LENGTH;
            int len = buffer.Length;
            Data = new List<StockCompHistoryData>();
            // The record count comes from the buffer length, not from the head's Size. For
            // example, 124 + 90 bytes gives 4 records, and the last 10 bytes are ignored.
            for (; len - offset >= StockCompHistoryData.LENGTH; offset += StockCompHistoryData.LENGTH)
            {
                var histo = new StockCompHistoryData(buffer, offset);
                Data.Add(histo);
            }
        }

        /// <summary>
        /// 历史分时数据
        /// </summary>
        public List<StockCompHistoryData> Data
        {
            get;
            private set;
        }

        /// <summary>
        /// 历史分时头数据
        /// </summary>
        public StockHistoryTrendHead HisTrendHead
        {
            get;
            private set;
        }
    }
}
