/*
 * Parses a realtime quote answer: after the base handling, a 16-bit record count, a 16-bit
 * reserved value, then that many records. Each record advances the offset by its own reported
 * length. Two indexers look a record up by full CodeInfo or by code string, and return the first
 * match in list order or null.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Realtime
{
    /*************************************

AnsHeader
short CodeSize (>0)
short Reserved
RealTimeData * CodeSize (varies, see RealtimeData)

**************************************/

    public class AnsRealTime : QuoteAnswerData
    {
        public AnsRealTime(byte[] buffer, int offset = 0):base(buffer,offset)
        {
            
        }

        public AnsRealTime(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {
    
        }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);

            // offset is a value parameter, so base.Construct does not advance it, and the count is
            // read at the offset it received.
            Size = buffer.GetInt16(ref offset);
            Reserved = buffer.GetInt16(ref offset);
            RealTimeData = new List<RealTimeData>(Size);
            for (int i = 0; i < Size; i++)
            {
                var temp = new RealTimeData(buffer, offset);
                offset += temp.Length;
                RealTimeData.Add(temp);
            }
        }

        public RealTimeData this[CodeInfo codeInfo]
        {
            get
            {
                if (codeInfo == null || RealTimeData == null || RealTimeData.Count == 0)
                {
                    return null;
                }

                return
                    RealTimeData.FirstOrDefault(realtime => realtime.CodeInfo.Equals(codeInfo));

            }
        }

        /// <summary>
        /// Matches the code text only, so if two records share a code under different code types,
        /// the earlier one is returned. The CodeInfo indexer also compares the type.
        /// </summary>
        public RealTimeData this[string code]
        {
            get
            {
                if (code == null || RealTimeData == null || RealTimeData.Count == 0)
                {
                    return null;
                }

                return RealTimeData.FirstOrDefault(realtime => realtime.CodeInfo.Code.Equals(code));
            }
        }

        public short Size { get; private set; }

        public short Reserved { get; private set; }

        public List<RealTimeData> RealTimeData { get; private set; }
    }
}
