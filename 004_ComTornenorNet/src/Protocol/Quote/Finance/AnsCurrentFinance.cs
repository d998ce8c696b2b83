/*
 * Parses a current-finance answer into records keyed by security code. Construct reads a count and
 * a reserved short, then that many fixed 168-byte CurrentFinanceData records. Each record holds an
 * 8-byte CodeInfo, a uint Date and 39 floats. Records are then looked up by code through the
 * indexer or the FinanceData dictionary.
 */
using System;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Utilities;
using System.Collections.Generic;


namespace Com.Tornenor.Net.Protocol.Quote.Finance
{
    public class AnsCurrentFinance : QuoteAnswerData
    {
        private Dictionary<string, CurrentFinanceData> financeData;

        public AnsCurrentFinance(byte[] buffer, int offset = 0)
            : base(buffer, offset)
        {
        }

        /// <summary>
        /// 纯数据行情数据
        /// </summary>
        /// <param name="dataHead"></param>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public AnsCurrentFinance(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            // Size and Reserved are read at the offset handed to Construct; base.Construct
            // receives that offset by value, so it cannot move this one.
            Size = buffer.GetInt16(ref offset);
            Reserved = buffer.GetInt16(ref offset);
            // A negative Size makes the Dictionary constructor throw ArgumentOutOfRangeException;
            // a repeated code keeps the last record.
            financeData = new Dictionary<string, CurrentFinanceData>(Size);
            for (int i = 0; i < Size; i++)
            {
                var data = new CurrentFinanceData(buffer, offset);
                offset += CurrentFinanceData.LENGTH;
                financeData[data.CodeInfo.Code] = data;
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

        public CurrentFinanceData this[string code]
        {
            get
            {
                if (code == null)
                    return null;
                // A null code returns null, but a code not in the dictionary throws
                // KeyNotFoundException.
                return financeData[code];
            }
        }

        public Dictionary<string, CurrentFinanceData> FinanceData
        {
            get { return financeData; }
        }
    }

    public class CurrentFinanceData
    {
        public const int LENGTH = 8 + 4 + 39 * 4;
        private float[] data = new float[39];
        public CurrentFinanceData(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            CodeInfo = new CodeInfo(buffer, offset);
            offset += 8;
            Date = buffer.GetUInt32(ref offset);
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = buffer.GetSingle(ref offset);
            }
        }

        public CodeInfo CodeInfo
        {
            get;
            protected set;
        }

        public uint Date
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns the internal array, not a copy, so changes a caller makes show up in later
        /// getValue calls.
        /// </summary>
        public float[] getData() 
        {
            return data;
        }

        public float getValue(int index) 
        {
            // Accepts 0 to 38, the 39 slots the constructor fills.
            if (index < 0 || index > 38)
                throw new IndexOutOfRangeException("Index: " + index + ", Size: 38");
            return data[index];
        }
    }
}
