/*
 * Plain holder pairing a security with a BidAskSecurityView; it has no logic.
 */
using Tornenor.Base.Common;
using Tornenor.Quote.View.BidAsk;

namespace Tornenor.Quote.ViewModel
{
    public class SectionStatisticalTrendViewModel
    {
        public Security RelatedSecurity { get; set; }

        public BidAskSecurityView SecurityView { get; set; }

        public SectionStatisticalTrendViewModel()
        {
        }
    }
}
