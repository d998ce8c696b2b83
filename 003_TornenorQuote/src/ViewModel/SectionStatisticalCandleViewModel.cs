/*
 * Plain holder for a security, its candle list and a period number; it has no logic of its own.
 */
using Tornenor.Base.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.BidAsk;

namespace Tornenor.Quote.ViewModel
{
    public class SectionStatisticalCandleViewModel
    {
        public Security RelatedSecurity { get; set; }

        public CandleList DataList { get; set; }

        public int Period { get; set; }

        public SectionStatisticalCandleViewModel()
        {
        }
    }
}
