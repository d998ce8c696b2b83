/*
 * Request body of exactly four bytes holding LastDate, written by BitConverter in the machine's
 * byte order.
 */
using System;
using System.Text;

namespace Com.Tornenor.Net.Protocol.Quote.Finance
{
    public class ReqCurrentFinanceData : IQuoteRequest
    {
        public const int LENGTH = 4;
        /// <summary>
        /// Shared default that each new instance copies into LastDate; changing it only affects
        /// instances created afterwards.
        /// </summary>
        public static uint LAST_DATE = 0;
        public ReqCurrentFinanceData()
        {
            LastDate = LAST_DATE;
        }

        public uint LastDate { get; set; }
        public byte[] GetBytes()
        {
            return BitConverter.GetBytes(LastDate);
        }

        public int Length
        {
            get { return LENGTH; }
        }
    }
}
