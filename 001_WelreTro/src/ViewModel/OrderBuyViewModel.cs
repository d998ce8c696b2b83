/*
 * Drives a stock buy-order form: the user enters a code, order type, price and quantity, and the
 * view model turns these into requests through CoreComm. Finishing the code looks it up in the
 * quote cache, fills the name and the quick price list, may prefill the price, and then asks for
 * available cash and the buyable quantity. Replies arrive through the Res overrides and are
 * dropped unless their token matches UniqueId. The buyable quantity, once set into Available,
 * rebuilds the quick quantity list on the UI thread. Placing an order first shows a confirmation
 * dialog sent through Messenger under the UniqueId token, and only its callback sends the order.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// Validation for the bound Symbol, Price and Quantity goes through IDataErrorInfo, and the
    /// three response methods override CommonViewModel's handlers for replies to this form's
    /// requests.
    /// </summary>
    public class OrderBuyViewModel : CommonViewModel, IDataErrorInfo
    {
        #region 字段

        private string _symbol;
        private string _symbolName;
        private Nullable<double> _price;
        private Nullable<double> _quantity;
        private string _available;

        private EntrustProp _selectedProp;

        protected readonly object Locker;

        private string _moneyAvailable;

        private string _priceStep;

        #endregion 字段

        #region 外部字段

        /// <summary>
        /// Tags every outgoing request and every dialog sent from here, and the response handlers
        /// compare a reply's CtrlToken with it so several order forms can run side by side.
        /// </summary>
        private string uniqueId;

        private ObservableCollection<EntrustProp> entrustProps;

        private ObservableCollection<QuickPrice> quickPrices;

        private ObservableCollection<QuickNumber> quickNumbers;

        private double lastPrice; //昨收价
        /// <summary>
        /// Set from outside and read once by FlashBuy, which clears it after use on the paths that
        /// reach the end of its command.
        /// </summary>
        private FlashTradeField? tradeField; //闪电下单字段
        private double upPrice; //涨停价

        #endregion 外部字段

        #region 初始化

        public OrderBuyViewModel()
            :base()
        {
            _symbol = string.Empty;
            _symbolName = string.Empty;
            _available = string.Empty;

            Locker = new object();

            // Entry "0" is treated as a limit order by SymbolInputDone and OrderInsert; the other
            // two values are passed through to the server unchanged. ResetExceptSymbol selects
            // entry 0.
            EntrustProps = new ObservableCollection<EntrustProp>
            {
                new EntrustProp { Name = CoreResource.GetString("CCR_CODE0050"), Value = "0" },
                new EntrustProp { Name = CoreResource.GetString("CCR_COLT0215"), Value = "5" },
                new EntrustProp { Name = CoreResource.GetString("CCR_COLT0228"), Value = "6" }
            };

            QuickPrices = new ObservableCollection<QuickPrice>();
            QuickNumbers = new ObservableCollection<QuickNumber>();
        }

        #endregion 初始化

        #region 页面属性

        public String Symbol
        {
            get { return _symbol; }
            set
            {
                // A new code clears the price so the previous security's price is not carried
                // over; the change notice is raised even when the code is unchanged.
                if (_symbol != value)
                {
                    Price = default(double?);
                }
                _symbol = value;
                RaisePropertyChanged("Symbol");
            }
        }

        public EntrustProp SelectedProp
        {
            get { return _selectedProp; }
            set
            {
                _selectedProp = value;
                RaisePropertyChanged("SelectedProp");
            }
        }

        public Nullable<double> Price
        {
            get { return _price; }
            set
            {
                // Notifies only on a real change, so setting the same price twice causes a single
                // refresh.
                if (_price != value)
                {
                    _price = value;
                    RaisePropertyChanged("Price");
                }
            }
        }

        public string PriceStep
        {
            get { return _priceStep; }
            set
            {
                _priceStep = value;
                RaisePropertyChanged("PriceStep");
            }
        }

        public Nullable<double> Quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
                RaisePropertyChanged("Quantity");
            }
        }

        #endregion 页面属性

        #region 外部属性

        /// <summary>
        /// 唯一标识
        /// </summary>
        public String UniqueId
        {
            get { return uniqueId; }
            set { uniqueId = value; }
        }

        public ObservableCollection<EntrustProp> EntrustProps
        {
            get { return entrustProps; }
            set { entrustProps = value; }
        }

        /// <summary>
        /// 报价列表
        /// </summary>
        public ObservableCollection<QuickPrice> QuickPrices
        {
            get { return quickPrices; }
            set { quickPrices = value; }
        }

        /// <summary>
        /// 快速数量列表
        /// </summary>
        public ObservableCollection<QuickNumber> QuickNumbers
        {
            get { return quickNumbers; }
            set { quickNumbers = value; }
        }

        public String SymbolName
        {
            get { return _symbolName; }
            set
            {
                _symbolName = value;
                RaisePropertyChanged("SymbolName");
            }
        }

        public String MoneyAvailable
        {
            get { return _moneyAvailable; }
            set
            {
                _moneyAvailable = value;
                RaisePropertyChanged("MoneyAvailable");
            }
        }

        public String Available
        {
            get { return _available; }
            set
            {
                if (_available != value)
                {
                    _available = value;
                    RaisePropertyChanged("Available");

                    // The quick quantity list is rebuilt on the UI thread because replies may
                    // arrive on another thread. The text is parsed as a double and truncated, so
                    // "1234.0" gives 1234, and an empty value gives 0 and a list of zeros.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        long quantity = string.IsNullOrEmpty(_available) ? 0 : (long)double.Parse(_available);
                        SetQuickNumbers(quantity);
                    });
                }
            }
        }

        /// <summary>
        /// 选择报价
        /// </summary>
        public object SelectedQuickPrice
        {
            // The getter returns null so the bound list never holds a selection; the setter just
            // copies the chosen item's value into Price, and anything that is not a QuickPrice is
            // ignored.
            get { return null; }
            set
            {
                if (value != null)
                {
                    var quickPrice = value as QuickPrice;
                    if (quickPrice != null)
                        Price = quickPrice.Value;
                }
            }
        }

        /// <summary>
        /// 选择数量
        /// </summary>
        public object SelectedQuickNumber
        {
            // Works like SelectedQuickPrice but for quantities: only a QuickNumber is copied into
            // Quantity.
            get { return null; }
            set
            {
                if (value != null)
                {
                    var quickNumber = value as QuickNumber;
                    if (quickNumber != null)
                        Quantity = quickNumber.Value;
                }
            }
        }

        /// <summary>
        /// 昨收价
        /// </summary>
        public double LastPrice
        {
            get { return lastPrice; }
            set { lastPrice = value; }
        }

        /// <summary>
        /// 闪电下单字段
        /// </summary>
        public FlashTradeField? TradeField
        {
            get { return tradeField; }
            set { tradeField = value; }
        }

        /// <summary>
        /// 涨停价
        /// </summary>
        public double UpPrice
        {
            get { return upPrice; }
            set { upPrice = value; }
        }

        #endregion 外部属性

        #region 按钮命令

        /// <summary>
        /// 清空合约外的内容
        /// </summary>
        public ICommand ResetExceptSymbol
        {
            get
            {
                // A new command object is built on every read of the property. Price and Quantity
                // become 0 rather than null, so the form shows no missing-value error afterwards;
                // clearing Available also rebuilds the quick quantity list with 0 when it was not
                // empty.
                return new RelayCommand(() =>
                {
                    SymbolName = string.Empty;
                    MoneyAvailable = string.Empty;
                    Available = string.Empty;
                    SelectedProp = EntrustProps[0];
                    Price = 0;
                    PriceStep = string.Empty;
                    Quantity = 0;
                    LastPrice = 0;
                });
            }
        }

        /// <summary>
        /// Supplies no command here; being virtual, a subclass may provide one.
        /// </summary>
        public virtual ICommand Refresh
        {
            get { return null; }
        }

        /// <summary>
        /// A code found in the quote cache fills the name and quick prices; a limit order with no
        /// price yet gets the best ask, else the last price, else the previous close. Cash and
        /// the buyable quantity are then asked for. An unknown code clears the name.
        /// </summary>
        public virtual ICommand SymbolInputDone
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Security security;
                    // An unknown code clears the name and the quick price list and returns before
                    // any asset or quantity request is sent.
                    if (!QuoteCacheInstance.Instance().AllSecurities.TryGetValue(Symbol, out security))
                    {
                        SymbolName = string.Empty;
                        SetQuickPrices(null);
                        return;
                    }
                    SymbolName = security.StockName;
                    UpPrice = security.UpPrice;
                    SetQuickPrices(security);
                    Tick tick = security.CurrentTick;
                    // Prefilling applies only to a limit order, or when no type is chosen, and
                    // only when the price is empty or 0. For example, with SellPrice1 at 0 and
                    // NewPrice at 10.5, Price becomes 10.5 formatted to two decimals.
                    if ((SelectedProp == null || SelectedProp.Value == "0") && tick != null && (Price == null || Price == 0))
                    {
                        Price = CommonUtil.FormatPriceDouble(tick.SellPrice1 != 0 ? tick.SellPrice1 : (tick.NewPrice != 0 ? tick.NewPrice : security.PrevClose), 2);
                    }
                    // These run after the price is filled in, so the buyable-quantity request
                    // already carries the prefilled price.
                    ReqQueryAsset.Execute(null);
                    ReqBuyAvailable.Execute(null);
                });
            }
        }

        public ICommand FlashBuy
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (TradeField != null)
                    {
                        FlashTradeField field = TradeField.Value;
                        // A flash order in any other direction skips the symbol and price steps
                        // but still sends both requests and clears TradeField.
                        if (field.Direction == BuyOrSell.Buy)
                        {
                            // Symbol is set before Price because the Symbol setter clears the
                            // price when the code changes and would otherwise wipe the flash
                            // price.
                            Symbol = field.Symbol;
                            if (string.IsNullOrEmpty(field.Price))
                            {
                                // With no flash price, SymbolInputDone fills the price and sends
                                // both requests itself. This path returns before TradeField is
                                // cleared.
                                SymbolInputDone.Execute(null);
                                return;
                            }
                            else
                            {
                                double price;
                                // A price that does not parse leaves the current Price as it is.
                                if (Double.TryParse(field.Price, out price))
                                {
                                    Price = price;
                                }
                            }
                        }

                        ReqQueryAsset.Execute(null);
                        ReqBuyAvailable.Execute(null);

                        TradeField = null;
                    }
                });
            }
        }

        public virtual ICommand ReqQueryAsset
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The reply comes back through ResQueryAsset.
                    CoreComm.Instance().ReqQueryAsset(UniqueId);
                });
            }
        }

        /// <summary>
        /// Asks for the quantity buyable at the entered price and order type; without a code or a
        /// price nothing is sent.
        /// </summary>
        public virtual ICommand ReqBuyAvailable
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // With no code, no price or no order type, nothing is sent and Available keeps
                    // its old value.
                    if (!string.IsNullOrEmpty(Symbol) && Price != null && SelectedProp != null)
                    {
                        CoreComm.Instance().ReqBuyAvailable(Symbol, (double)Price, SelectedProp.Value, UniqueId);
                    }
                });
            }
        }

        /// <summary>
        /// 报单录入请求
        /// </summary>
        public ICommand OrderInsert
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (Price != null && Quantity != null)
                    {
                        // Price is formatted to two decimals and quantity to zero decimals before
                        // being cast to int; these captured values are what the confirmation text
                        // shows and what the callback sends.
                        double priceValue = CommonUtil.FormatPriceDouble((double)Price, 2);
                        int quantity = (int)CommonUtil.FormatPriceDouble((double)Quantity, 0);
                        string message = CoreResource.GetString("CCR_COLT0429") + Symbol + " " + CoreResource.GetString("CCR_COLT0167") + SymbolName + " ";
                        // A limit order shows the numeric price in the message; other types show
                        // the order-type name in its place.
                        if (SelectedProp.Value == "0") // 限价的才需要输入价格
                        {
                            message += CoreResource.GetString("CCR_COLT0754") + priceValue + " ";
                        }
                        else
                        {
                            message += CoreResource.GetString("CCR_COLT0754") + SelectedProp.Name + " ";
                        }
                        message += CoreResource.GetString("CCR_COLT0266") + quantity + " 手，" + CoreResource.GetString("CCR_COCO0221");
                        // The order is sent only from the dialog callback after OK or Yes, and
                        // always as a buy. Closing the dialog any other way sends nothing.
                        DialogMessage dialogMessage = new DialogMessage(message, (result) =>
                        {
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                            {
                                // Symbol and SelectedProp are read when the user answers, not when
                                // the dialog was built, while price and quantity are the values
                                // captured above.
                                CoreComm.Instance().ReqOrderInsert(Symbol, priceValue, quantity, "B", SelectedProp.Value, UniqueId);
                            }
                        });
                        dialogMessage.Caption = CoreResource.GetString("CCR_COCH0005"); /*提示*/
                        dialogMessage.Button = MessageBoxButton.OKCancel;
                        dialogMessage.Icon = MessageBoxImage.Question;
                        // Sent under UniqueId so only the view listening with this form's token
                        // shows the dialog.
                        Messenger.Default.Send(dialogMessage, UniqueId); /*弹出询问框，确实要提交报单吗？-----提示*/
                    }
                });
            }
        }

        #endregion 按钮命令

        #region 响应

        /// <summary>
        /// Replies carrying another screen's token are ignored.
        /// </summary>
        public override void ResQueryAsset(WfDataSet dataset)
        {
            // A reply with no token at all is still handled.
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }
            // Nothing changes on a failed reply or an empty result; otherwise the named column of
            // the first row becomes MoneyAvailable.
            if (dataset.ReturnCode == 0 && dataset.Value.Count > 0)
            {
                MoneyAvailable = dataset.Value[0]["可用金额"];
            }
        }

        public override void ResBuyAvailable(WfDataSet dataset)
        {
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }
            // A failed reply clears Available, which through its setter also rebuilds the quick
            // quantity list with 0.
            Available = dataset.ReturnCode == 0 ? dataset.Value[0]["max_buy_shares_num"] : string.Empty;
        }

        /// <summary>
        /// Either way the share lists are asked to refresh once the message is closed; an accepted
        /// order also clears the form but the code, a refused one shows the server's reason.
        /// </summary>
        public override void ResOrderInsert(WfDataSet dataset)
        {
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }
            bool ok = dataset.ReturnCode == 0;
            // The success text appends the first row's "desc" field; a failure shows ErrorInfo
            // from the reply. The refresh message is sent from the dialog callback, so it follows
            // the user closing the dialog.
            var dialog = new DialogMessage(ok ? CoreResource.GetString("order_successful") + dataset.Value[0]["desc"] : dataset.ErrorInfo,
                result => Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.RefreshCurQueryShare, null)));
            dialog.Caption = CoreResource.GetString(ok ? "order_successfully" : "order_failed");
            dialog.Button = MessageBoxButton.OK;
            dialog.Icon = ok ? MessageBoxImage.Asterisk : MessageBoxImage.Error;
            if (ok)
            {
                // The form is reset before the dialog is sent, so Available and the quick quantity
                // list are already cleared when the result shows.
                ResetExceptSymbol.Execute(null);
            }
            Messenger.Default.Send(dialog, UniqueId);
        }

        #endregion 响应

        #region 公共方法

        /// <summary>
        /// Clearing first means an unknown code, a code that no longer matches Symbol, or a
        /// security without a current tick all leave the list empty. Otherwise 17 entries are added
        /// in a fixed order: last price, asks 5 to 1, bids 1 to 5, limits, open, previous close,
        /// high and low. ShortKey values repeat ("5" appears three times), so they are not unique
        /// keys.
        /// </summary>
        public void SetQuickPrices(Security security)
        {
            QuickPrices.Clear();
            if (security != null && security.Code == Symbol)
            {
                if (security.CurrentTick != null)
                {
                    QuickPrices.Add(new QuickPrice { ShortKey = "0", Name = "最新价", Value = security.CurrentTick.NewPrice });//最新价
                    QuickPrices.Add(new QuickPrice { ShortKey = "5", Name = "卖5", Value = security.CurrentTick.SellPrice5 });//卖5
                    QuickPrices.Add(new QuickPrice { ShortKey = "6", Name = "卖4", Value = security.CurrentTick.SellPrice4 });//卖4
                    QuickPrices.Add(new QuickPrice { ShortKey = "7", Name = "卖3", Value = security.CurrentTick.SellPrice3 });//卖3
                    QuickPrices.Add(new QuickPrice { ShortKey = "8", Name = "卖2", Value = security.CurrentTick.SellPrice2 });//卖2
                    QuickPrices.Add(new QuickPrice { ShortKey = "9", Name = "卖1", Value = security.CurrentTick.SellPrice1 });//卖1
                    QuickPrices.Add(new QuickPrice { ShortKey = "1", Name = "买1", Value = security.CurrentTick.BuyPrice1 });//买1
                    QuickPrices.Add(new QuickPrice { ShortKey = "2", Name = "买2", Value = security.CurrentTick.BuyPrice2 });//买2
                    QuickPrices.Add(new QuickPrice { ShortKey = "3", Name = "买3", Value = security.CurrentTick.BuyPrice3 });//买3
                    QuickPrices.Add(new QuickPrice { ShortKey = "2", Name = "买4", Value = security.CurrentTick.BuyPrice4 });//买4
                    QuickPrices.Add(new QuickPrice { ShortKey = "3", Name = "买5", Value = security.CurrentTick.BuyPrice5 });//买5
                    QuickPrices.Add(new QuickPrice { ShortKey = "4", Name = "涨停", Value = security.UpPrice });//涨停
                    QuickPrices.Add(new QuickPrice { ShortKey = "5", Name = "跌停", Value = security.DownPrice });//跌停
                    QuickPrices.Add(new QuickPrice { ShortKey = "6", Name = "今开", Value = security.CurrentTick.Open });//今开
                    QuickPrices.Add(new QuickPrice { ShortKey = "7", Name = "昨收", Value = security.PrevClose });//昨收
                    QuickPrices.Add(new QuickPrice { ShortKey = "5", Name = "最高", Value = security.CurrentTick.MaxPrice });//最高
                    QuickPrices.Add(new QuickPrice { ShortKey = "8", Name = "最低", Value = security.CurrentTick.MinPrice });//最低
                }
            }
        }

        /// <summary>
        /// 数量默认为可开数量
        /// </summary>
        public virtual void SetQuickNumbers(long quantity)
        {
            QuickNumbers.Clear();
            QuickNumbers.Add(new QuickNumber { ShortKey = "8", Name = "全仓", Value = quantity });//全仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "1", Name = "1/2仓", Value = quantity / 2 / 100 * 100 });//1/2仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "2", Name = "1/3仓", Value = quantity / 3 / 100 * 100 });//1/3仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "3", Name = "1/4仓", Value = quantity / 4 / 100 * 100 });//1/4仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "4", Name = "1/5仓", Value = quantity / 5 / 100 * 100 });//1/5仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "5", Name = "1/6仓", Value = quantity / 6 / 100 * 100 });//1/6仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "6", Name = "1/7仓", Value = quantity / 7 / 100 * 100 });//1/7仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "7", Name = "1/8仓", Value = quantity / 8 / 100 * 100 });//1/8仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "9", Name = "1/9仓", Value = quantity / 9 / 100 * 100 });//1/9仓
            QuickNumbers.Add(new QuickNumber { ShortKey = "0", Name = "1/10仓", Value = quantity / 10 / 100 * 100 });//1/10仓
        }

        #endregion 公共方法

        #region ErrorInfo

        /// <summary>
        /// 根据列的名字，判断输入是否有效
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public String this[String columnName]
        {
            get
            {
                string errorInfo;
                // Any property other than these three throws ApplicationException, so validation
                // should only be enabled on bindings to Symbol, Price or Quantity.
                switch (columnName)
                {
                    case "Symbol":
                        errorInfo = ValidateSymbol(); break;
                    case "Price":
                        errorInfo = ValidatePrice(); break;
                    case "Quantity":
                        errorInfo = ValidateQuantity(); break;
                    default:
                        throw new ApplicationException("Unknow ColumnName");
                }

                // Makes WPF re-query CanExecute of its commands after each validation, so buttons
                // follow the current input state.
                CommandManager.InvalidateRequerySuggested();

                return errorInfo;
            }
        }

        public String Error
        {
            // An empty string means no object-level error is reported; only per-property errors
            // exist.
            get { return string.Empty; }
        }

        private string ValidateSymbol()
        {
            if (String.IsNullOrEmpty(Symbol))
            {
                return "合约不能为空";/*合约不能为空*/
            }
            else if (Symbol.Length != 6)
            {
                return "合约代码不足6位";/*合约代码不足6位*/
            }
            return string.Empty;
        }

        private string ValidatePrice()
        {
            // Only a missing value is an error; 0, which ResetExceptSymbol sets, passes.
            if (!Price.HasValue)
            {
                return "价格不能为空";/*价格不能为空*/
            }
            return string.Empty;
        }

        private string ValidateQuantity()
        {
            // As with price, only null fails, so a quantity of 0 is accepted here.
            if (!Quantity.HasValue)
            {
                return "数量不能为空";/*数量不能为空*/
            }
            return string.Empty;
        }

        #endregion ErrorInfo
    }
}
