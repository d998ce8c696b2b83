/*
 * Builds the 16-byte body of a history-trend request: 8 bytes of code info, then the 64-bit day
 * offset. QuoteManager.GetHisTrend wraps it in an AskData and also puts the code in the header's
 * PrivateKey.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 历史分时走势请求
    /// </summary>
    /// <remarks>
    /// 771(0x303)
    /// </remarks>
    public class ReqHisTrend : IQuoteRequest
    {
        public const int LENGTH = 16;

        public ReqHisTrend(CodeInfo codeInfo, long date)
        {
            // Assigns through the property, so a null code throws ArgumentNullException here, just
            // as it does on any later set.
            CodeInfo = codeInfo;
            Date = date;
        }

        private CodeInfo codeInfo;
        /// <summary>
        /// 代码
        /// </summary>
        public CodeInfo CodeInfo
        {
            get
            {
                return codeInfo;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("CodeInfo");
                }

                codeInfo = value;
            }
        }

        /// <summary>
        /// 日期
        /// </summary>
        /// <remarks>0-今天，1-昨日...</remarks>
        public Int64 Date
        {
            get; set;
        }

        /// <summary>
        /// 获取字节流
        /// </summary>
        /// <returns>字节流</returns>
        public byte[] GetBytes()
        {
            var buf = new byte[LENGTH];
            var offset = 0;
            codeInfo.GetBytes().CopyTo(buf, offset);
            // The code info is taken to fill exactly 8 bytes, so Date always starts at byte 8.
            offset += 8;
            // For example, Date 1 (yesterday) fills bytes 8 to 15.
            Date.CopyTo(buf, ref offset);
            return buf;
        }

        /// <summary>
        /// 获取长度
        /// </summary>
        public int Length
        {
            get
            {
                return LENGTH;
            }
        }
    }
}
