/*
 * Ranking request body of eight bytes: MarketType, RequestCount, the SortType mask as an unsigned
 * 16-bit value, then MinuteCount, in that order.
 */
using System;
using System.Collections.Generic;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.GeneralSort
{
    public class ReqGeneralSort : IQuoteRequest
    {
        /// <summary>
        /// Each value is a single bit, and values may be OR-ed together to ask for several rankings
        /// at once; the answer then carries one block per set bit, in bit order.
        /// </summary>
        [Flags]
        public enum SortTypeEnum : ushort
        {
            RT_RISE = 0x0001,
            RT_FALL = 0x0002,
            RT_5_RISE = 0x0004,
            RT_5_FALL = 0x0008,
            RT_AHEAD_COMM = 0x0010,
            RT_AFTER_COMM = 0x0020,
            RT_AHEAD_PRICE = 0x0040,
            RT_AHEAD_VOLBI = 0x0080,
            RT_AHEAD_MONEY = 0x0100
        }

        public const int LENGTH = 8;
        public byte[] GetBytes()
        {
            byte[] buffer = new byte[LENGTH];
            int offset = 0;
            MarketType.CopyTo(buffer, ref offset);
            RequestCount.CopyTo(buffer, ref offset);
            ((ushort)SortType).CopyTo(buffer, ref offset);
            MinuteCount.CopyTo(buffer, ref offset);
            return buffer;
        }

        public int Length
        {
            get { return LENGTH; }
        }

        public ushort MarketType { get; set; }
        public short RequestCount { get; set; }
        public short MinuteCount { get; set; }
        public SortTypeEnum SortType { get; set; }
    }
}
