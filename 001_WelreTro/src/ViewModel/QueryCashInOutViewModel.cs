/*
 * Holds two bool flags, ShowCashInOut and ShowHisCashInOut, each of which raises a change
 * notification when set so that a bound view can react.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    public class QueryCashInOutViewModel : CommonViewModel
    {
        private bool _showCashInOut;

        public bool ShowCashInOut
        {
            get
            {
                return _showCashInOut;
            }
            set
            {
                // Notifies on every set, even when the new value equals the old one.
                _showCashInOut = value;
                RaisePropertyChanged("ShowCashInOut");
            }
        }

        private bool _showHisCashInOut;

        public bool ShowHisCashInOut
        {
            get
            {
                return _showHisCashInOut;
            }
            set
            {
                _showHisCashInOut = value;
                RaisePropertyChanged("ShowHisCashInOut");
            }
        }

        /// <summary>
        /// No setup is needed here, and both flags start false.
        /// </summary>
        public QueryCashInOutViewModel()
        {

        }

    }
}
