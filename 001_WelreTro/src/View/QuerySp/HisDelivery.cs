/*
 * Holds one historical delivery record as text for a bound view, with change notification coming
 * from the MVVM Light base class.
 */
using GalaSoft.MvvmLight;

namespace WelreTro.View.QuerySp
{
    internal class HisDelivery : ViewModelBase
    {
        //SET、GET已实现的数据结构类
        #region 字段
        private string _businessBalance;
        private string _fare;
        #endregion

        #region 属性
        /// <summary>
        /// Auto-properties raise no change notification, so a bound view will not show later
        /// changes to them.
        /// </summary>
        public string Index { get; set; }
        public string BusinessName { get; set; }
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string EntrustBs { get; set; }
        public string BusinessAmount { get; set; }
        public string BusinessPrice { get; set; }
        public string BusinessBalance
        {
            get { return _businessBalance; }
            // The string passed here must match the property name exactly, or the view will not
            // refresh.
            set { _businessBalance = value; RaisePropertyChanged("BusinessBalance"); }
        }
        public string OccurBalance { get; set; }
        public string PostAmount { get; set; }
        public string PostBalance { get; set; }
        /// <summary>
        /// Only Fare and BusinessBalance notify the view when reassigned.
        /// </summary>
        public string Fare { get { return _fare; } set { _fare = value; RaisePropertyChanged("Fare"); } }
        public string BusinessTime { get; set; }
        public string InitDate { get; set; }

        #endregion
    }
}
