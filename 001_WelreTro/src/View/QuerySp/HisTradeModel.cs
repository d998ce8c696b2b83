/*
 * Holds one row of historical trade data for binding, with every field kept as a string. Only
 * BusinessBalance raises change notification, so later edits to the other properties do not
 * refresh bound views.
 */
using System;
using GalaSoft.MvvmLight;

namespace WelreTro.View.QuerySp
{
    class HisTradeModel : ViewModelBase
    {
        public string Index { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string EntrustBs { get; set; }
        public string BusinessAmount { get; set; }
        public string BusinessPrice { get; set; }
        private string _businessBalance;

        public string BusinessBalance 
        {
            get { return _businessBalance; }
            set 
            {
                _businessBalance = value;
                // The literal must match the property name, or bound views won't refresh.
                RaisePropertyChanged("BusinessBalance");
            }
        }

        public string OccurBalance { get; set; }
        public string BusinessTime { get; set; }
        public string InitDate { get; set; }
    }
}
