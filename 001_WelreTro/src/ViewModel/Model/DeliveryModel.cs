/*
 * Holds one row of delivery or product data as bindable properties: codes, name, holder, time, two
 * status texts, an operation label with its visibility, and colour strings for the state and the
 * operation. Every setter except PositionStr stores the value and raises PropertyChanged under its
 * own name, even when the value is unchanged.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace WelreTro.ViewModel.Model
{
    public class DeliveryModel : ViewModelBase
    {
        /// <summary>
        /// Starts at zero, and nothing here numbers rows, so whoever fills the list sets it.
        /// </summary>
        private int _index;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }
        private string _stockCode;

        public string StockCode
        {
            get { return _stockCode; }
            set
            {
                _stockCode = value;
                RaisePropertyChanged("StockCode");
            }
        }

        private string _productCode;
        public string ProductCode
        {
            get { return _productCode; }
            set
            {
                _productCode = value;
                RaisePropertyChanged("ProductCode");
            }
        }
        private string _productName;

        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                RaisePropertyChanged("ProductName");
            }
        }
        private string _productHolder;

        public string ProductHolder
        {
            get { return _productHolder; }
            set
            {
                _productHolder = value;
                RaisePropertyChanged("ProductHolder");
            }
        }
        private string _time;

        public string Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        /// <summary>
        /// Status and State are separate fields, and this class links neither of them to
        /// StateTextColor, so the caller keeps them consistent.
        /// </summary>
        private string _status;
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }
        private string _state;

        public string State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        /// <summary>
        /// OperationText, OperationVisible and OperationColor are independent, so hiding the
        /// operation needs OperationVisible set, because clearing the text alone leaves it visible.
        /// </summary>
        private string _operationText;

        public string OperationText
        {
            get { return _operationText; }
            set
            {
                _operationText = value;
                RaisePropertyChanged("OperationText");
            }
        }

        /// <summary>
        /// Defaults to Visibility.Visible, the enum's zero value, until a caller sets it.
        /// </summary>
        private Visibility _operationVisible;

        public Visibility OperationVisible
        {
            get { return _operationVisible; }
            set
            {
                _operationVisible = value;
                RaisePropertyChanged("OperationVisible");
            }
        }

        /// <summary>
        /// Kept as a string rather than a brush, so any conversion to a colour happens where it is
        /// bound.
        /// </summary>
        private string _stateTextColor;

        public string StateTextColor
        {
            get { return _stateTextColor; }
            set
            {
                _stateTextColor = value;
                RaisePropertyChanged("StateTextColor");
            }
        }

        private string _operationColor;

        public string OperationColor
        {
            get { return _operationColor; }
            set
            {
                _operationColor = value;
                RaisePropertyChanged("OperationColor");
            }
        }

        /// <summary>
        /// An auto-property with no change notice, so a bound view shows the value present when it
        /// last read it and won't refresh after later sets.
        /// </summary>
        public string PositionStr { get; set; }
    }
}
