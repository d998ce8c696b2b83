/*
 * Parses a pushed batch of realtime quote records: a 16-bit count, a 16-bit reserved value, then
 * that many records laid end to end. Construct reads the count at offset itself, without calling
 * base.Construct. Each record reports its own byte length, so the next one starts right after it,
 * and records go into RealTimeData through AddRealTimeData.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Protocol.Quote.Realtime;
using Com.Tornenor.Net.Utilities;

/*************************************

AnsHeader
short CodeSize (>0)
short Reserved
RealTimeData * CodeSize (varies, see RealtimeData)

**************************************/
namespace Com.Tornenor.Net.Protocol.Quote.AutoPush
{
    public class AnsAutoPushData : QuoteAnswerData
    {
        /// <summary>
        /// 实时数据推送
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public AnsAutoPushData(byte[] buffer, int offset = 0) : base(buffer, offset)
        {

        }

        public AnsAutoPushData(DataHead dataHead, byte[] buffer, int offset = 0)
            : base(dataHead, buffer, offset)
        {

        }

        protected override void Construct(byte[] buffer, int offset)
        {
            Size = buffer.GetInt16(ref offset);
            Reserved = buffer.GetInt16(ref offset);
            // A negative count makes this List constructor throw ArgumentOutOfRangeException, and
            // a count of zero leaves an empty list.
            RealTimeData = new List<Realtime.RealTimeData>(Size);
            for (int i = 0; i < Size; i++)
            {
                var temp = new Realtime.RealTimeData(buffer, offset);
                offset += temp.Length;
                AddRealTimeData(temp);
            }
        }

        public List<Realtime.RealTimeData> RealTimeData
        {
            get;
            private set;
        }

        /// <summary>
        /// Null records are ignored, as are calls made before the list exists. Size is not updated,
        /// so after outside calls Size and RealTimeData.Count can differ.
        /// </summary>
        public void AddRealTimeData(Realtime.RealTimeData realTimeData)
        {
            if (RealTimeData != null && realTimeData != null)
            {
                RealTimeData.Add(realTimeData);
            }
        }

        public short Size { get; set; }

        public short Reserved { get; set; }
    }
}
