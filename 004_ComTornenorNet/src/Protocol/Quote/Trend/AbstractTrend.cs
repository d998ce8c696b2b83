/*
 * Base class for trend answers that adds a real-time snapshot and a list of price/volume points.
 * AnsTrendData fills both in its Construct, while AnsLeadData keeps its own RealData and Data
 * instead.
 */
namespace Com.Tornenor.Net.Protocol.Quote.Trend
{
    using System.Collections.Generic;
    using Com.Tornenor.Net.Protocol.Quote.Realtime;

    public abstract class AbstractTrend : QuoteAnswerData
    {
        public AbstractTrend() 
            : base()
        {
            
        }

        public AbstractTrend(byte[] buffer, int offset = 0) 
            : base(buffer, offset)
        {
            
        }

        public AbstractTrend(DataHead dataHead, byte[] buffer, int offset) 
            : base(dataHead, buffer, offset)
        {
            
        }

        public AbstractRealTimeData RealTime
        {
            get;
            protected set;
        }

        public List<PriceVolItem> PriceVolItems
        {
            get;
            protected set;
        }
    }
}
