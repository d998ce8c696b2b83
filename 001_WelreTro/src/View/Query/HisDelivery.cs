/*
 * Holds one row of a historical delivery record, with every field kept as display text. Only
 * BusinessBalance and Fare raise change notifications through the MvvmLight base class. Every
 * other property is a plain auto-property, so a bound view shows the value it had when the binding
 * was made and does not see later changes.
 */
using System;
using GalaSoft.MvvmLight;

namespace WelreTro.View.Query
{
    internal class HisDelivery : ViewModelBase
    {
        public string Index { get; set; }

        public string BusinessName { get; set; }

        public string StockCode { get; set; }

        public string StockName { get; set; }

        public string EntrustBs { get; set; }

        public string BusinessAmount { get; set; }

        public string BusinessPrice { get; set; }

        /// <summary>
        /// Backing field for BusinessBalance, so the setter can notify bindings after storing the
        /// value.
        /// </summary>
        private string _businessBalance;
        public string BusinessBalance
        {
            get { return _businessBalance; }
            set
            {
                _businessBalance = value;
                // The name passed here must match the property name exactly, or bound controls
                // will not refresh.
                RaisePropertyChanged("BusinessBalance");
            }
        }

        public string OccurBalance { get; set; }

        public string PostAmount { get; set; }

        public string PostBalance { get; set; }

        /// <summary>
        /// Backing field for Fare, used in the same notifying pattern as BusinessBalance.
        /// </summary>
        private string _fare;
        public string Fare
        {
            get { return _fare; }
            set
            {
                _fare = value;
                RaisePropertyChanged("Fare");
            }
        }

        public string BusinessTime { get; set; }

        public string InitDate { get; set; }

    }
}
