/*
 * Holds the security whose value data is wanted, and SendRequest asks the QuoteComm singleton to
 * fetch that data for it.
 */
using GalaSoft.MvvmLight;
using Tornenor.Base.Common;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.ViewModel
{
    public class QuoteValueViewModel : ViewModelBase
    {
        public Security RelatedSecurity { get; set; }

        public QuoteValueViewModel()
        {
        }

        public void SendRequest()
        {
            QuoteComm.Instance().GetValueData(RelatedSecurity);
        }
    }
}
