/*
 * Holds one row of historical trade data as string properties on an MvvmLight ViewModelBase, for
 * display in a query view. No value is parsed or checked, so each setter stores whatever string it
 * is given, null included. Only BusinessBalance notifies listeners when it is set.
 */
using System;
using GalaSoft.MvvmLight;

namespace WelreTro.View.Query
{
    /// <summary>
    /// 历史成交
    /// </summary>
    class HisTradeModel:ViewModelBase
    {
        private string index;
        public string Index
        {
            get { return index; }
            set { index = value; }
        }


        private string stockCode;
        public string StockCode
        {
            get { return stockCode; }
            set { stockCode = value; }
        }


        private string stockName;
        public string StockName
        {
            get { return stockName; }
            set { stockName = value; }
        }


        private string entrustBs;
        public string EntrustBs
        {
            get { return entrustBs; }
            set { entrustBs = value; }
        }


        private string businessAmount;
        public string BusinessAmount
        {
            get { return businessAmount; }
            set { businessAmount = value; }
        }


        private string businessPrice;
        public string BusinessPrice
        {
            get { return businessPrice; }
            set { businessPrice = value; }
        }


        private string _businessBalance;
        public string BusinessBalance
        {
            get { return _businessBalance; }
            // RaisePropertyChanged with the name "BusinessBalance" lets bound targets refresh when
            // this value changes after binding. The string must match the property name, so
            // renaming the property means updating it too.
            set { _businessBalance = value; this.RaisePropertyChanged("BusinessBalance"); }
        }


        private string occurBalance;
        public string OccurBalance
        {
            get { return occurBalance; }
            set { occurBalance = value; }
        }

        private string businessTime;

        public string BusinessTime
        {
          get { return businessTime; }
          set { businessTime = value; }
        }

        private string initDate;

        /// <summary>
        /// InitDate and BusinessTime are kept as separate strings, and nothing here combines them
        /// into one timestamp.
        /// </summary>
        public string InitDate
        {
          get { return initDate; }
          set { initDate = value; }
        }
    }
}
