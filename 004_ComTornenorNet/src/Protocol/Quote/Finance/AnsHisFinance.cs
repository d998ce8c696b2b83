/*
 * Parses a historical-finance answer into an ordered list of HisFinanceData records, each a uint
 * Date followed by 39 floats, 160 bytes in all. Construct reads a count and a reserved short, then
 * reads records until it has Size of them or offset reaches the end of the buffer. Both indexers
 * return a neutral value, 0f or null, for an out-of-range index instead of throwing.
 */
using System;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Utilities;
using System.Collections.Generic;

namespace Com.Tornenor.Net.Protocol.Quote.Finance
{
    public class HisFinanceData
    {
        public const int LENGTH = 4 + 4 * 39;
        public HisFinanceData(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            Date = buffer.GetUInt32(ref offset);
            Data = new float[39];

            for (int i = 0; i < 39; i++)
            {
                Data[i] = buffer.GetSingle(ref offset);
            }
        }

        public uint Date
        {
            get;
            protected set;
        }

        public float[] Data
        {
            get;
            protected set;
        }

        /// <summary>
        /// Unlike FinanceData.getValue this does not throw, so a result of 0 can mean either a
        /// stored zero or an index outside the array.
        /// </summary>
        public float this[int index]
        {
            get
            {
                if (Data == null || index < 0 || index >= Data.Length)
                    return 0f;
                return Data[index];
            }
        }
    }

    public class AnsHisFinance : QuoteAnswerData
    {
        private List<HisFinanceData> data;

        public AnsHisFinance(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        /// <summary>
        /// 纯数据行情数据
        /// </summary>
        /// <param name="dataHead"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public AnsHisFinance(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            // Size and Reserved are read at the offset handed to Construct, not after anything
            // base.Construct consumed, since the offset is passed by value.
            Size = buffer.GetInt16(ref offset);
            Reserved = buffer.GetInt16(ref offset);

            // A negative Size makes the List constructor throw ArgumentOutOfRangeException.
            data = new List<HisFinanceData>(Size);
            // The loop also stops when offset reaches the end of the buffer. With Size 5 and
            // exactly two records after the header, only two are read, and the indexer is bounded
            // by that count, not by Size.
            for (int i = 0; i < Size && offset < buffer.Length; i++)
            {
                HisFinanceData hd = new HisFinanceData(buffer, offset);
                offset += HisFinanceData.LENGTH;
                data.Add(hd);
            }
        }

        public short Size
        {
            get;
            protected set;
        }

        public short Reserved
        {
            get;
            protected set;
        }

        public HisFinanceData this[int index]
        {
            get
            {
                // A null or out-of-range index result is null, so callers must check before
                // reading Date or Data.
                if (data == null || index < 0 || index >= data.Count)
                    return null;
                return data[index];
            }
        }
    }
}
