/*
 * Backs a sell order form: it holds the code, price, quantity and order property, and checks them
 * for the view through IDataErrorInfo. Entering a code runs SymbolInputDone. That looks the code
 * up in the quote cache, fills the name and the quick price list, proposes a price, then runs
 * ReqSellAvailable. The position answer comes back through ResQueryPosition and sets Available,
 * which rebuilds the quick quantity list. OrderInsert sends a confirmation dialog first and places
 * the order only from its callback; ResOrderInsert reports the outcome and resets the form.
 * UniqueId is passed as the token on requests and dialogs, and answers carrying another instance's
 * token are ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Const;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;
using IDataErrorInfo = System.ComponentModel.IDataErrorInfo;

namespace WelreTro.ViewModel
{
    public class OrderSellViewModel : CommonViewModel, IDataErrorInfo
    {
        private string _symbol;
        private string _symbolName;
        /// <summary>
        /// Null means the price field is empty, which ValidatePrice reports. Zero is a separate,
        /// non-empty value.
        /// </summary>
        private double? _price;
        private double? _quantity;
        private string _available;
        private EntrustProp _selectedProp;
        private string _priceStep;

        public string Symbol
        {
            get { return _symbol; }
            // The price is cleared only when the code really changes, but the change notice is
            // raised even when the same code is assigned again.
            set
            {
                if (_symbol != value)
                {
                    // Going through the Price setter rather than the field means a non-null old
                    // price is kept in LastPrice before it is dropped.
                    this.Price = null;
                }
                _symbol = value;
                // Update bindings, no broadcast
                this.RaisePropertyChanged("Symbol");
            }
        }

        public EntrustProp SelectedProp
        {
            get { return _selectedProp; }
            set
            {
                _selectedProp = value;
                this.RaisePropertyChanged("SelectedProp");
            }
        }

        public double? Price
        {
            get { return _price; }
            // Assigning the current value again does nothing, so LastPrice is not overwritten.
            // Example: 10.5 then 10.6 leaves LastPrice 10.5, while null then 10.6 leaves LastPrice
            // as it was.
            set
            {
                if (_price != value)
                {
                    if (_price != null)
                        this.LastPrice = (double)_price;
                    _price = value;
                    this.RaisePropertyChanged("Price");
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

        public double? Quantity
        {
            get { return _quantity; }
            set
            {
                _quantity = value;
                this.RaisePropertyChanged("Quantity");
            }
        }

        public string UniqueId { get; set; }

        public ObservableCollection<EntrustProp> EntrustProps { get; set; }

        public ObservableCollection<QuickPrice> QuickPrices { get; set; }

        public ObservableCollection<QuickNumber> QuickNumbers { get; set; } 

        public string SymbolName
        {
            get { return _symbolName; }
            set
            {
                _symbolName = value;
                this.RaisePropertyChanged("SymbolName");
            }
        }

        public string Available
        {
            get { return _available; }
            set
            {
                // The quick quantities are rebuilt only on a real change, so a repeated position
                // answer with the same amount leaves the list alone.
                if (_available != value)
                {
                    _available = value;
                    this.RaisePropertyChanged("Available");

                    // The ObservableCollection is rebuilt on the UI thread even when Available is
                    // set from another thread. The lambda reads _available when it runs, not when
                    // it was queued.
                    DispatcherHelper.CheckBeginInvokeOnUI(
                        () =>
                        {
                            //以现有数据刷新快速按钮
                            var quantity = string.IsNullOrEmpty(_available) ? 0 : (long)double.Parse(_available);
                            // The text is parsed as a double, then truncated to a whole number, so
                            // "1250.0" gives 1250. An empty text gives 0.
                            SetQuickNumbers(quantity);
                        });
                }
            }
        }

        public object SelectedQuickPrice
        {
            // The getter always returns null, so this property only acts as a sink. A chosen
            // QuickPrice is copied into Price, and any other object is ignored.
            get { return null; }
            set
            {
                if (value != null)
                {
                    var p = value as QuickPrice;
                    if (p != null)
                    {
                        this.Price = p.Value;
                    }
                }
            }
        }

        public object SelectedQuickNumber
        {
            // Works the same as SelectedQuickPrice, but copies a chosen QuickNumber into Quantity.
            get { return null; }
            set
            {
                if (value != null)
                {
                    var n = value as QuickNumber;
                    if (n != null)
                    {
                        this.Quantity = n.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Set only by the Price setter, and holds the last non-null price that was replaced.
        /// </summary>
        public double LastPrice { get; private set; }

        /// <summary>
        /// A pending quick-trade request that FlashSell reads and then clears.
        /// </summary>
        public FlashTradeField? TradeField { get; set; }

        /// <summary>
        /// Starts with empty texts, a null price and quantity, and empty quick lists. SelectedProp
        /// stays null until ResetExceptSymbol runs or the view picks a property.
        /// </summary>
        public OrderSellViewModel()
        {
            this._symbol = string.Empty;
            this._symbolName = string.Empty;
            this._available = string.Empty;
            // The Value strings "0", "1" and "2" are what OrderInsert sends as the order property.
            this.EntrustProps = new ObservableCollection<EntrustProp>()
                               {
                                   new EntrustProp { Name = CoreResource.GetString("LID_GTC_PROP"), Value = "0" },
                                   new EntrustProp { Name = CoreResource.GetString("LID_FAK_PROP"), Value = "1" },
                                   new EntrustProp { Name = CoreResource.GetString("LID_FOK_PROP"), Value = "2" }
                               };

            this.QuickPrices = new ObservableCollection<QuickPrice>();
            this.QuickNumbers = new ObservableCollection<QuickNumber>();
        }

        public ICommand ResetExceptSymbol
        {
            get
            {
                // Each access builds a new RelayCommand. Internal calls through the property
                // therefore also reach any override of a virtual command.
                return new RelayCommand(() =>
                    {
                        this.SymbolName = string.Empty;
                        // Emptying Available rebuilds the quick quantities with 0, as long as it
                        // held something before.
                        this.Available = string.Empty;
                        this.SelectedProp = this.EntrustProps[0];
                        // Price is set to 0, not null. SymbolInputDone treats 0 as empty, so the
                        // next code entry proposes a fresh price.
                        this.Price = 0;
                        this.PriceStep = string.Empty;
                        this.Quantity = 0;
                    });
            }
        }

        /// <summary>
        /// A code found in the quote cache fills the name and quick prices; with no price yet the
        /// best bid is proposed, else the last price, else the previous close. The sellable
        /// quantity is then asked for. An unknown code clears the name.
        /// </summary>
        public virtual ICommand SymbolInputDone
        {
            get
            {
                return new RelayCommand(() =>
                {
                    Security security;
                    // The lookup is keyed by the exact Symbol text. Any miss also empties the
                    // quick price list.
                    if (!QuoteCacheInstance.Instance().AllSecurities.TryGetValue(this.Symbol, out security))
                    {
                        this.SymbolName = string.Empty;
                        this.SetQuickPrices(null);
                        return;
                    }
                    this.SymbolName = security.StockName;
                    this.SetQuickPrices(security);
                    Tick tick = security.CurrentTick;
                    // A price the user already typed is kept. Only a null or 0 price is replaced.
                    if (tick != null && (this.Price == null || this.Price == 0))
                    {
                        // Each zero falls through to the next source. Example: a best bid of 0 and
                        // a last price of 12.34 propose 12.34; if both are 0, the previous close
                        // is used.
                        this.Price = CommonUtil.FormatPriceDouble(tick.BuyPrice1 != 0 ? tick.BuyPrice1 : (tick.NewPrice != 0 ? tick.NewPrice : security.PrevClose), 2);
                    }
                    // Runs even when no tick exists yet, so the sellable amount still arrives.
                    this.ReqSellAvailable.Execute(null);
                });
            }
        }

        public ICommand FlashSell
        {
            get
            {
                return new RelayCommand(
                () =>
                {
                    // With no pending TradeField the command does nothing.
                    if (this.TradeField.HasValue)
                    {
                        var field = this.TradeField.Value;
                        // A request for another direction skips the code and price, but still asks
                        // for the amount and is cleared.
                        if (field.Direction == BuyOrSell.Sell)
                        {
                            // A new code clears Price through the Symbol setter. An unparsable
                            // field price therefore leaves Price empty.
                            this.Symbol = field.Symbol;
                            if (string.IsNullOrEmpty(field.Price))
                            {
                                // SymbolInputDone proposes the price and asks for the amount
                                // itself, so this path returns early.
                                this.SymbolInputDone.Execute(null);
                                return;
                            }
                            double p;
                            if (double.TryParse(field.Price, out p))
                                this.Price = p;
                        }
                        this.ReqSellAvailable.Execute(null);
                        this.TradeField = null;
                    }
                });
            }
        }

        /// <summary>
        /// The sellable quantity is the holding's enable amount in the position answer. All
        /// positions are asked for, so a position list that takes the same answer stays whole.
        /// </summary>
        public virtual ICommand ReqSellAvailable
        {
            get
            {
                // An empty code sends no query, so Available keeps its old text.
                return new RelayCommand(() =>
                {
                    if (!string.IsNullOrEmpty(this.Symbol))
                    {
                        // UniqueId is passed as the token that ResQueryPosition compares, so this
                        // form reads only its own answer.
                        CoreComm.Instance().ReqQueryPosition("", this.UniqueId);
                    }
                });
            }
        }

        /// <summary>
        /// Price and quantity are rounded before the confirmation, so it shows what is sent; the
        /// sell goes out only after OK or Yes.
        /// </summary>
        public virtual ICommand OrderInsert
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Both fields must be filled; otherwise the command does nothing, and no
                    // dialog is shown.
                    if (this.Price != null && this.Quantity != null)
                    {
                        var price = CommonUtil.FormatPriceDouble((double)this.Price, 2);
                        // The quantity is formatted with 0 decimals before the cast to int, so the
                        // dialog and the order carry the same whole number.
                        var quantity = (int)CommonUtil.FormatPriceDouble((double)this.Quantity, 0);
                        string message = CoreResource.GetString("以价格") + price + CoreResource.GetString("卖出") + this.Symbol + "(" + this.SymbolName + ") " + quantity + CoreResource.GetString("？");
                        // The callback captures the already rounded price and quantity. Symbol and
                        // SelectedProp, however, are read when the user answers.
                        var dialog = new DialogMessage(message, (result) =>
                        {
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                            {
                                CoreComm.Instance().ReqOrderInsert(this.Symbol, price, quantity, "S", this.SelectedProp.Value, this.UniqueId);
                            }
                        });
                        dialog.Caption = CoreResource.GetString("ConfirmThisTrade");
                        dialog.Button = MessageBoxButton.OKCancel;
                        dialog.Icon = MessageBoxImage.Question;
                        // Sending with UniqueId as the token delivers the dialog only to
                        // recipients registered with that token.
                        Messenger.Default.Send(dialog, this.UniqueId);
                    }
                });
            }
        }

        /// <summary>
        /// Only this ticket's own position answer is read; a code not held gives 0.
        /// </summary>
        public override void ResQueryPosition(WfDataSet dataset)
        {
            // An answer with no token is accepted. One with another form's token, or with a
            // nonzero return code, is dropped.
            if ((dataset.Token != null && dataset.Token.CtrlToken != this.UniqueId) || dataset.ReturnCode != 0)
            {
                return;
            }
            // The first row whose code matches is used.
            var row = dataset.Value.FirstOrDefault(r => r[SecuritiesField.SecurityCode] == this.Symbol);
            // The amount goes through Available, so the quick quantities follow. Example: "800"
            // gives a 1/2 button of 400.
            this.Available = row == null ? "0" : row[SecuritiesField.EnableAmount];
        }

        /// <summary>
        /// Either way the share lists are asked to refresh once the message is closed; an accepted
        /// order also clears the form but the code.
        /// </summary>
        public override void ResOrderInsert(WfDataSet dataset)
        {
            if (dataset.Token != null && dataset.Token.CtrlToken != this.UniqueId)
            {
                return;
            }
            // On success, the order number is read from the first row of the answer.
            bool ok = dataset.ReturnCode == 0;
            var dialog = new DialogMessage(ok ? CoreResource.GetString("卖出委托完成，委托号:") + dataset.Value[0]["entrust_no"] : dataset.ErrorInfo,
                (result) => Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.RefreshCurQueryShare, null)));
            dialog.Caption = CoreResource.GetString(ok ? "完成" : "失败");
            dialog.Button = MessageBoxButton.OK;
            dialog.Icon = ok ? MessageBoxImage.Asterisk : MessageBoxImage.Error;
            // The reset runs before the dialog is sent, so the form is already cleared while the
            // result is shown.
            if (ok)
            {
                this.ResetExceptSymbol.Execute(null);
            }
            Messenger.Default.Send(dialog, this.UniqueId);
        }

        public void SetQuickPrices(Security security)
        {
            // Clearing first means that a miss or a stale security leaves an empty list, not old
            // prices.
            this.QuickPrices.Clear();
            // A security whose code no longer matches Symbol, or that has no tick yet, adds
            // nothing.
            if (security != null && security.Code == this.Symbol && security.CurrentTick != null)
            {
                // Adds seventeen buttons in order: the last price, ask levels 5 to 1, bid levels 1
                // to 5, the up and down limits, then open, previous close, high and low.
                this.QuickPrices.Add(new QuickPrice { ShortKey = "2", Name = "最新", Value = security.CurrentTick.NewPrice });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "q", Name = "卖5价", Value = security.CurrentTick.SellPrice5 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "w", Name = "卖4价", Value = security.CurrentTick.SellPrice4 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "e", Name = "卖3价", Value = security.CurrentTick.SellPrice3 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "r", Name = "卖2价", Value = security.CurrentTick.SellPrice2 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "t", Name = "卖1价", Value = security.CurrentTick.SellPrice1 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "y", Name = "买1价", Value = security.CurrentTick.BuyPrice1 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "u", Name = "买2价", Value = security.CurrentTick.BuyPrice2 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "i", Name = "买3价", Value = security.CurrentTick.BuyPrice3 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "o", Name = "买4价", Value = security.CurrentTick.BuyPrice4 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "p", Name = "买5价", Value = security.CurrentTick.BuyPrice5 });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "[", Name = "涨停价", Value = security.UpPrice });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "]", Name = "跌停价", Value = security.DownPrice });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "a", Name = "开盘价", Value = security.CurrentTick.Open });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "s", Name = "昨收价", Value = security.PrevClose });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "d", Name = "最高价", Value = security.CurrentTick.MaxPrice });
                this.QuickPrices.Add(new QuickPrice { ShortKey = "f", Name = "最低价", Value = security.CurrentTick.MinPrice });
            }
        }

        public virtual void SetQuickNumbers(long quantity)
        {
            this.QuickNumbers.Clear();
            // The first button is the full amount, not rounded.
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "2", Name = "可卖", Value = quantity });
            // Each fraction is rounded down to whole hundreds by integer division. Example: 1250
            // gives 625, then 600 for 1/2; 1250/3 = 416 gives 400; 1/10 gives 125, then 100. Any
            // amount under 200 makes the 1/2 button 0.
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "[", Name = "1/2", Value = (quantity / 2) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "]", Name = "1/3", Value = (quantity / 3) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "a", Name = "1/4", Value = (quantity / 4) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "s", Name = "1/5", Value = (quantity / 5) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "d", Name = "1/6", Value = (quantity / 6) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "f", Name = "1/7", Value = (quantity / 7) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "y", Name = "1/8", Value = (quantity / 8) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "u", Name = "1/9", Value = (quantity / 9) / 100 * 100 });
            this.QuickNumbers.Add(new QuickNumber { ShortKey = "i", Name = "1/10", Value = (quantity / 10) / 100 * 100 });
        }

        #region IDataErrorInfo

        /// <summary>
        /// Only Symbol, Price and Quantity are validated. Any other column name throws.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error;

                switch (columnName)
                {
                    case "Symbol":
                        error = this.ValidateSymbol();
                        break;
                    case "Price":
                        error = this.ValidatePrice();
                        break;
                    case "Quantity":
                        error = this.ValidateQuantity();
                        break;
                    default:
                        throw new ApplicationException("Unrecognised column name.");
                }

                // Asks WPF to check command availability again after each validation.
                CommandManager.InvalidateRequerySuggested();

                return error;
            }
        }

        /// <summary>
        /// No object-level error is ever reported; errors come only per property.
        /// </summary>
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }

        private string ValidateSymbol()
        {
            if (string.IsNullOrEmpty(this.Symbol))
            {
                return "Symbol cannot be empty.";
            }
            // Exactly six characters are needed; the characters themselves are not checked.
            // "123456" passes, and "12345" fails.
            if (this.Symbol.Length != 6)
            {
                return "Symbol is invalid.";
            }

            return string.Empty;
        }

        private string ValidatePrice()
        {
            // Only emptiness is checked, so 0 or a negative price passes.
            if (!this.Price.HasValue)
            {
                return "Price cannot be empty.";
            }

            return string.Empty;
        }

        private string ValidateQuantity()
        {
            // Like the price, only a null quantity is rejected; 0 passes.
            if (!Quantity.HasValue)
            {
                return "Quantity cannot be empty.";
            }

            return string.Empty;
        }
        #endregion
    }
}
