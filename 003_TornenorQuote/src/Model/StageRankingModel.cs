/*
 * Represents one row of a stage ranking table covering a date range. Each row holds the security's
 * code and name, its open, close, high and low prices and rise/down percentage as display strings,
 * and a Brush for each of those five. It also carries volume, money, ChangeHand, Liangbi, Zhenfu
 * and the StartDate/EndDate range. Like the other row models it derives from MVVM Light's
 * ViewModelBase, and each setter assigns its field, then raises PropertyChanged with the literal
 * property name and no equality check. TotalHand and TotalMoney each have a double twin, so those
 * figures exist both as text and as numbers.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace Tornenor.Quote.Model
{
    /// <summary>
    /// 区间排名数据模型
    /// </summary>
    public class StageRankingModel : ViewModelBase
    {
        /// <summary>
        /// These backing fields are read and written only through the matching properties below.
        /// Assigning a field directly would skip the change notification the view depends on.
        /// </summary>
        private string _code;
        private string _codeName;
        private string _openPrice;
        private string _closePrice;
        private string _highPrice;
        private string _lowPrice;
        private string _riseDownPer;
        private string _totalHand;
        /// <summary>
        /// This is the numeric counterpart of _totalHand. Nothing in this class keeps the two in
        /// step, so whoever fills a row must set both from the same figure.
        /// </summary>
        private double _totalHandValue;
        private string _totalMoney;
        /// <summary>
        /// Money uses the same text-plus-number pairing. A double orders by magnitude, whereas the
        /// strings compare as text: ordinally "10" sorts before "9".
        /// </summary>
        private double _totalMoneyValue;
        private string _changeHand;
        private string _liangbi;
        private string _zhenfu;
        private string _startDate;
        private string _endDate;
        /// <summary>
        /// Only the four prices and the rise/down percentage carry a colour. Volume, money,
        /// ChangeHand, Liangbi, Zhenfu and the dates have no brush field in this class.
        /// </summary>
        private Brush _openPriceColor;
        private Brush _closePriceColor;
        private Brush _highPriceColor;
        private Brush _lowPriceColor;
        private Brush _riseDownPerColor;

        /// <summary>
        /// 代码名称
        /// </summary>
        public string CodeName
        {
            get { return _codeName; }
            set
            {
                _codeName = value;
                // Each setter raises PropertyChanged with a hard-coded name. Renaming a property
                // without updating its string leaves bound cells showing the old value.
                RaisePropertyChanged("CodeName");
            }
        }

        /// <summary>
        /// 代码
        /// </summary>
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                RaisePropertyChanged("Code");
            }
        }

        /// <summary>
        /// 区间起始价
        /// </summary>
        public string OpenPrice
        {
            get { return _openPrice; }
            set
            {
                _openPrice = value;
                RaisePropertyChanged("OpenPrice");
            }
        }

        /// <summary>
        /// 区间结束价
        /// </summary>
        public string ClosePrice
        {
            get { return _closePrice; }
            set
            {
                _closePrice = value;
                RaisePropertyChanged("ClosePrice");
            }
        }

        /// <summary>
        /// 区间最高价
        /// </summary>
        public string HighPrice
        {
            get { return _highPrice; }
            set
            {
                _highPrice = value;
                RaisePropertyChanged("HighPrice");
            }
        }

        /// <summary>
        /// 区间最低价
        /// </summary>
        public string LowPrice
        {
            get { return _lowPrice; }
            set
            {
                _lowPrice = value;
                RaisePropertyChanged("LowPrice");
            }
        }

        /// <summary>
        /// 区间涨跌幅
        /// </summary>
        public string RiseDownPer
        {
            get { return _riseDownPer; }
            set
            {
                _riseDownPer = value;
                RaisePropertyChanged("RiseDownPer");
            }
        }

        /// <summary>
        /// 总金额
        /// </summary>
        public string TotalMoney
        {
            get { return _totalMoney; }
            set
            {
                _totalMoney = value;
                // Setting TotalMoney does not touch TotalMoneyValue, and the reverse is also true.
                // A row where only one was updated displays one figure but carries a different
                // number.
                RaisePropertyChanged("TotalMoney");
            }
        }

        /// <summary>
        /// 总金额数值
        /// </summary>
        public double TotalMoneyValue
        {
            get { return _totalMoneyValue; }
            set
            {
                _totalMoneyValue = value;
                RaisePropertyChanged("TotalMoneyValue");
            }
        }

        /// <summary>
        /// 总成交量
        /// </summary>
        public string TotalHand
        {
            get { return _totalHand; }
            set
            {
                _totalHand = value;
                RaisePropertyChanged("TotalHand");
            }
        }

        /// <summary>
        /// 总成交量数值
        /// </summary>
        public double TotalHandValue
        {
            get { return _totalHandValue; }
            set
            {
                _totalHandValue = value;
                // TotalHandValue notifies under its own name only, so a view bound to TotalHand is
                // not refreshed when just this number changes.
                RaisePropertyChanged("TotalHandValue");
            }
        }

        /// <summary>
        /// 累计换手
        /// </summary>
        public string ChangeHand
        {
            get { return _changeHand; }
            set
            {
                _changeHand = value;
                RaisePropertyChanged("ChangeHand");
            }
        }

        /// <summary>
        /// 累计量比
        /// </summary>
        public string Liangbi
        {
            get { return _liangbi; }
            set
            {
                _liangbi = value;
                RaisePropertyChanged("Liangbi");
            }
        }

        /// <summary>
        /// 累计振幅
        /// </summary>
        public string Zhenfu
        {
            get { return _zhenfu; }
            set
            {
                _zhenfu = value;
                RaisePropertyChanged("Zhenfu");
            }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate
        {
            get { return _startDate; }
            set
            {
                // StartDate and EndDate are plain strings with no parsing or ordering check, so a
                // row accepts whatever pair of texts it is given.
                _startDate = value;
                RaisePropertyChanged("StartDate");
            }
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                RaisePropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// 区间起始价颜色
        /// </summary>
        public Brush OpenPriceColor
        {
            get { return _openPriceColor; }
            set
            {
                // A WPF Brush that is not frozen can only be used on the thread that created it,
                // which limits where a row's colours may be built.
                _openPriceColor = value;
                RaisePropertyChanged("OpenPriceColor");
            }
        }

        /// <summary>
        /// 区间结束价颜色
        /// </summary>
        public Brush ClosePriceColor
        {
            get { return _closePriceColor; }
            set
            {
                _closePriceColor = value;
                RaisePropertyChanged("ClosePriceColor");
            }
        }

        /// <summary>
        /// 区间最高价颜色
        /// </summary>
        public Brush HighPriceColor
        {
            get { return _highPriceColor; }
            set
            {
                _highPriceColor = value;
                RaisePropertyChanged("HighPriceColor");
            }
        }

        /// <summary>
        /// 区间最低价颜色
        /// </summary>
        public Brush LowPriceColor
        {
            get { return _lowPriceColor; }
            set
            {
                _lowPriceColor = value;
                RaisePropertyChanged("LowPriceColor");
            }
        }

        /// <summary>
        /// 区间涨跌幅颜色
        /// </summary>
        public Brush RiseDownPerColor
        {
            get { return _riseDownPerColor; }
            set
            {
                _riseDownPerColor = value;
                // RiseDownPerColor is independent of RiseDownPer. Changing the percentage keeps
                // the old colour until this property is set as well.
                RaisePropertyChanged("RiseDownPerColor");
            }
        }
    }
}
