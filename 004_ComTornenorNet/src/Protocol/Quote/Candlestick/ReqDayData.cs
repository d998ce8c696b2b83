namespace Com.Tornenor.Net.Protocol.Quote.Candlestick
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 日周期请求
    /// </summary>
    /// <remarks>
    /// 1025(0x401)
    /// </remarks>
    public class ReqDayData : IQuoteRequest
    {
        /// <summary>
        /// 2+2+4+2+2 = 12 bytes of fields and 8 of code info, padded with zeros to 24, the three
        /// 8-byte units that AskData.CalculateSize reports.
        /// </summary>
        public const int LENGTH = 24;

        public ReqDayData(CodeInfo codeInfo)
        {
            if (codeInfo == null)
            {
                throw new ArgumentNullException("codeInfo");
            }

            CodeInfo = codeInfo;
        }

        /// <summary>
        /// 周期数
        /// </summary>
        public short PeriodNum
        {
            get; set;
        }
        /// <summary>
        /// 要返回的数量
        /// </summary>
        public short Size
        {
            get; set;
        }
        /// <summary>
        /// 开始位置
        /// </summary>
        public int BeginPosition
        {
            get; set;
        }
        /// <summary>
        /// 天数
        /// </summary>
        public short Day
        {
            get; set;
        }
        /// <summary>
        /// 周期类型 
        /// 5，10，15，30，60分钟,(日线,1周线，1月线)
        /// 5类型用于5，10，15分钟
        /// 6类型用于30，60分钟
        /// 7类型用于日周期（日周月均可）
        /// </summary>
        public ushort Period
        {
            get; set;
        }

        /// <summary>
        /// 代码
        /// </summary>
        public CodeInfo CodeInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Field order here is the wire order; reordering the writes changes the request layout the
        /// server parses.
        /// </summary>
        public byte[] GetBytes()
        {
            var buf = new byte[LENGTH];
            var offset = 0;

            PeriodNum.CopyTo(buf, ref offset);
            Size.CopyTo(buf, ref offset);
            BeginPosition.CopyTo(buf, ref offset);
            Day.CopyTo(buf, ref offset);
            Period.CopyTo(buf, ref offset);

            // Uses the array CopyTo, which does not advance offset; the code info must be the last
            // field written.
            CodeInfo.GetBytes().CopyTo(buf, offset);

            return buf;
        }

        public int Length
        {
            get
            {
                return LENGTH;
            }
        }
    }
}
