/*
 * Runs a sell order entry form for a special trading segment on top of OrderSellViewModel. When a
 * symbol is entered, SymbolInputDone finds it in the quote cache, sets price format and step
 * values through AdjustByMarketType, fills a default price and requests the sellable amount, which
 * ResSpSellAvailable writes into Available. OrderInsert rounds price and quantity, asks for
 * confirmation through a DialogMessage sent on the Messenger under UniqueId, and sends
 * ReqSpOrderInsert only on OK. ResSpOrderInsert shows the result and resets the form. The four
 * string properties are bound by the view and parsed back by CanSubmit, OrderInsert and
 * SetQuickNumbers.
 */
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WelreTro.ViewModel.Model;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.Core;
using Tornenor.Quote.Core;
using Tornenor.Base.Util;
using GalaSoft.MvvmLight.Command;

namespace WelreTro.ViewModel
{
    public class OrderSpSellViewModel : OrderSellViewModel
    {
        /// <summary>
        /// Holds a .NET numeric format such as "F3"; OrderInsert parses everything after the first
        /// character as the rounding decimals, so the value must be one letter followed by an
        /// integer.
        /// </summary>
        private string _priceFormatString;
        public string PriceFormatString
        {
            get { return _priceFormatString; }
            set
            {
                _priceFormatString = value;
                RaisePropertyChanged("PriceFormatString");
            }
        }

        /// <summary>
        /// Price tick as text; AdjustByMarketType writes it from the cached step, and CanSubmit
        /// parses it to check that the price is a whole multiple of it.
        /// </summary>
        private string _priceIncrement;
        public string PriceIncrement
        {
            get { return _priceIncrement; }
            set
            {
                _priceIncrement = value;
                RaisePropertyChanged("PriceIncrement");
            }
        }

        /// <summary>
        /// Besides giving decimals, the value "998" acts as a marker: AdjustByMarketType sets it
        /// for single-product securities, and CanSubmit checks tick alignment only when it equals
        /// "998".
        /// </summary>
        private string _priceDecimals;
        public string PriceDecimals
        {
            get { return _priceDecimals; }
            set
            {
                _priceDecimals = value;
                RaisePropertyChanged("PriceDecimals");
            }
        }

        /// <summary>
        /// Lot size used by SetQuickNumbers to round each fraction down; an empty value leaves the
        /// quick numbers empty, and non-numeric text makes int.Parse throw.
        /// </summary>
        private string _numIncrement;
        public string NumIncrement
        {
            get { return _numIncrement; }
            set
            {
                _numIncrement = value;
                RaisePropertyChanged("NumIncrement");
            }
        }

        /// <summary>
        /// Defaults to three price decimals, a 0.001 tick and a lot of 100 until a symbol is
        /// entered and AdjustByMarketType overrides them.
        /// </summary>
        public OrderSpSellViewModel():base()
        {
            EntrustProps = new ObservableCollection<EntrustProp>
            {
                { new EntrustProp {Name = CoreResource.GetString("小代买入"), Value = "998"} },
                { new EntrustProp {Name = CoreResource.GetString("小代卖出"), Value = "1054"} },
                { new EntrustProp {Name = CoreResource.GetString("质押回购"), Value = "930"} }
            };

            PriceFormatString = "F3";
            PriceIncrement = "0.001";
            PriceDecimals = "3";
            NumIncrement = "100";
            PriceStep = "";//强制刷新界面
        }

        /// <summary>
        /// Sets formatting by product type, then tick and lot from the price unit cache when it has
        /// the code; without an entry, PriceIncrement, PriceStep and NumIncrement keep the values
        /// from the constructor or the previous symbol.
        /// </summary>
        private void AdjustByMarketType(Security security)
        {
            if (security.IsSingleProduct())
            {
                PriceFormatString = "F2";
                PriceDecimals = "998";
            }
            else
            {
                PriceFormatString = "F3";
                PriceDecimals = "3";
            }

            if (CoreCache.Instance().PriceUnitList.ContainsKey(security.Code))
            {
                var pu = (PriceUnitModel)CoreCache.Instance().PriceUnitList[security.Code];
                // The cached step is divided by 1000, e.g. "5" becomes 0.005; invariant culture
                // keeps the decimal point a dot whatever the user's locale.
                PriceIncrement = (double.Parse(pu.PriceStep) / 1000).ToString(System.Globalization.CultureInfo.InvariantCulture);
                PriceStep = PriceIncrement;
                NumIncrement = pu.SellUnit;
            }
        }

        /// <summary>
        /// Only when PriceDecimals is "998" does it test that Price is an exact multiple of
        /// PriceIncrement: Price 1.25 with increment 0.05 leaves remainder 0 and returns true, 1.27
        /// leaves 0.02 and returns false. A null Price makes the remainder null, which fails the
        /// test. Any other PriceDecimals returns true.
        /// </summary>
        public bool CanSubmit()
        {
            if (PriceDecimals == "998")
            {
                decimal? l = (decimal?)this.Price % (decimal)double.Parse(this.PriceIncrement);
                if (l == 0 && l != null)
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand. Unknown symbols only update the
        /// name and clear quick prices; known ones run formatting, quick prices, default price and
        /// the sellable request in that order.
        /// </summary>
        public override ICommand SymbolInputDone
        {
            get
            {
                return new RelayCommand(() =>
                {
                    //检查代码
                    if (QuoteCacheInstance.Instance().AllSecurities.ContainsKey(Symbol))
                    {
                        var security = QuoteCacheInstance.Instance().AllSecurities[Symbol];

                        AdjustByMarketType(security);

                        SymbolName = security.StockName;

                        SetQuickPrices(security);

                        // With no TradeField a ForwardTrend message carries the code to other
                        // listeners; with a TradeField that already has a price, the command
                        // returns here, so neither the default price nor the sellable request
                        // runs.
                        if (TradeField == null)
                        {
                            CtrlMessage sendMsg = CtrlMessage.CreateMessage(MessageType.ForwardTrend, new SymbolField() { Symbol = security.Code });
                            MessageCenter.Instance().GotMessage(sendMsg);
                        }
                        else if (!string.IsNullOrEmpty(TradeField.Value.Price))
                        {
                            return;
                        }

                        //设置属性
                        if (SelectedProp == null || SelectedProp.Value == "998")
                        {
                            // A default price is filled only when the box is empty or zero: the
                            // first nonzero of BuyPrice1 and NewPrice, else PrevClose, rounded by
                            // FormatPriceDouble to 2 decimals regardless of PriceFormatString.
                            if (security.CurrentTick != null && (Price == null || Price == 0))
                            {
                                double p;
                                if (security.CurrentTick.BuyPrice1 != 0)
                                {
                                    p = security.CurrentTick.BuyPrice1;
                                }
                                else if (security.CurrentTick.NewPrice != 0)
                                {
                                    p = security.CurrentTick.NewPrice;
                                }
                                else
                                {
                                    p = security.PrevClose;
                                }
                                Price = CommonUtil.FormatPriceDouble(p, 2);
                            }
                        }

                        //可卖
                        ReqSellAvailable.Execute(null);
                    }
                    else
                    {
                        // The not-found text goes into SymbolName and quick prices are cleared; no
                        // sellable request is sent for an unknown symbol.
                        SymbolName = "无此代码";
                        //如果未输入代码，则不设置和显示报价按钮
                        SetQuickPrices(null);
                    }

                });

            }
        }

        /// <summary>
        /// Sends the request only for a non-empty Symbol; the answer arrives asynchronously in
        /// ResSpSellAvailable.
        /// </summary>
        public override ICommand ReqSellAvailable
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (!string.IsNullOrEmpty(Symbol))
                    {
                        CoreComm.Instance().ReqSpSellAvailable(Symbol, "");
                    }
                });
            }
        }

        public override ICommand OrderInsert
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (Price != null && Quantity != null)
                    {
                        // Price and quantity are rounded here, before the confirmation text is
                        // built, so the dialog shows exactly what is submitted. The price keeps the
                        // decimals the price box shows (PriceFormatString, e.g. "F2"); the quantity
                        // is rounded to 0 decimals and then cast to int.
                        var price = CommonUtil.FormatPriceDouble((double)Price, int.Parse(this.PriceFormatString.Substring(1)));
                        var quantity = (int)CommonUtil.FormatPriceDouble((double)Quantity, 0);

                        // When the order property is "998" the rounded price is shown; for the
                        // other properties the property's name is shown in its place.
                        string message = CoreResource.GetString("以价格") + Symbol + "(" + CoreResource.GetString("名称") + SymbolName + "),";
                        if (SelectedProp.Value == "998")
                        {
                             message += CoreResource.GetString("价格") + price + "," + CoreResource.GetString("卖出") + quantity + "行权" + CoreResource.GetString("？");
                        }
                        else
                        {
                             message += CoreResource.GetString("价格") + SelectedProp.Name + "," + CoreResource.GetString("卖出") + quantity + "行权" + CoreResource.GetString("？");
                        }
                        // Nothing is sent until the dialog reports OK or Yes; Cancel drops the
                        // order. The dialog goes out under UniqueId so only the view registered
                        // with that token shows it, and the same UniqueId travels with the request
                        // so ResSpOrderInsert can match the reply.
                        DialogMessage dmsg = new DialogMessage(message, (result) =>
                        {
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                            {

                                CoreComm.Instance().ReqSpOrderInsert(
                                     this.Symbol,
                                     price,
                                     quantity,
                                     "S",
                                     this.SelectedProp.Value,
                                     this.UniqueId
                                     );
                            }
                        });
                        dmsg.Caption = CoreResource.GetString("委托");
                        dmsg.Button = MessageBoxButton.OKCancel;
                        dmsg.Icon = MessageBoxImage.Question;
                        Messenger.Default.Send(dmsg, this.UniqueId);

                    }
                });
            }

        }

        /// <summary>
        /// On return code 0 with no rows, Available is "0"; with rows, it takes r_stkavl from the
        /// first row whose r_stock_code equals Symbol, and keeps its old value when no row matches.
        /// A nonzero return code empties it.
        /// </summary>
        public override void ResSpSellAvailable(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                if (dataset.Value.Count == 0)
                {
                    Available = "0";
                }
                else
                {
                    foreach (var item in dataset.Value)
                    {
                        if (item["r_stock_code"] == Symbol)
                        {
                            Available = item["r_stkavl"];
                            break;
                        }
                    }
                }
            }
            else
            {
                Available = string.Empty;
            }
        }

        public override void ResSpOrderInsert(WfDataSet dataset)
        {
            // Replies tagged with another instance's UniqueId are ignored; a reply with no Token
            // is handled here.
            if (dataset.Token != null && dataset.Token.CtrlToken != this.UniqueId)
                return;
            DialogMessage dmsg;
            if (dataset.ReturnCode == 0)
            {
                // The insert counts as done when the first row has no base_input key or base_input
                // equals "998", and its entrust_no is shown; otherwise base_output is shown as a
                // failure.
                if (dataset.Value != null && ((!dataset.Value[0].ContainsKey("base_input")) || (dataset.Value[0]["base_input"] == "998")))
                {
                    dmsg = new DialogMessage(CoreResource.GetString("卖出委托完成，委托号:") + dataset.Value[0]["entrust_no"], (result) =>
                    {
                        // After the success dialog is acknowledged, the current special-segment
                        // query is refreshed and the price box takes the focus.
                        CtrlMessage sendMsg = CtrlMessage.CreateMessage(MessageType.RefreshCurQuerySp, null);
                        Messenger.Default.Send(sendMsg);

                        Messenger.Default.Send(new NotificationMessage(ClientConstant.NOTIFY_FOCUS_PRICE), this.UniqueId);
                    });
                    dmsg.Caption = CoreResource.GetString("完成");
                    dmsg.Button = MessageBoxButton.OK;
                    dmsg.Icon = MessageBoxImage.Asterisk;
                }
                else
                {
                    dmsg = new DialogMessage(dataset.Value[0]["base_output"], (result) =>
                    {
                        Messenger.Default.Send(new NotificationMessage(ClientConstant.NOTIFY_FOCUS_PRICE), this.UniqueId);
                    });
                    dmsg.Caption = CoreResource.GetString("失败");
                    dmsg.Button = MessageBoxButton.OK;
                    dmsg.Icon = MessageBoxImage.Error;
                }


                // The form is reset, keeping the symbol, whenever the return code is 0, in both
                // the done and the failed branch; a nonzero return code leaves the inputs as
                // typed.
                ResetExceptSymbol.Execute(null);
            }
            else
            {
                dmsg = new DialogMessage(dataset.ErrorInfo, (result) =>
                {
                    Messenger.Default.Send(new NotificationMessage(ClientConstant.NOTIFY_FOCUS_PRICE), this.UniqueId);
                });
                dmsg.Caption = CoreResource.GetString("失败");
                dmsg.Button = MessageBoxButton.OK;
                dmsg.Icon = MessageBoxImage.Error;
            }
            // Every branch ends here, so exactly one result dialog is sent per reply that passes
            // the token check.
            Messenger.Default.Send(dmsg, this.UniqueId);
        }

        /// <summary>
        /// Clears first so repeated calls do not pile up entries. F9 keeps the full quantity
        /// unrounded; each other key divides by 2 to 10 and truncates to a multiple of the lot with
        /// integer division. With quantity 1050 and lot 100: 1050/2 = 525, /100 = 5, ×100 = 500;
        /// 1050/3 gives 300; 1050/10 gives 100.
        /// </summary>
        public override void SetQuickNumbers(long quantity)
        {
            QuickNumbers.Clear();

            if (string.IsNullOrEmpty(this.NumIncrement))
            {
                return;
            }

            int ni = int.Parse(this.NumIncrement);
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F9", Name = "女全仓1", Value = quantity });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F8", Name = "女二分仓", Value = quantity / 2 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F7", Name = "女三分仓", Value = quantity / 3 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F6", Name = "女四分仓", Value = quantity / 4 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F5", Name = "女五分仓", Value = quantity / 5 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F4", Name = "女六分仓", Value = quantity / 6 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F3", Name = "女七分仓", Value = quantity / 7 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F2", Name = "女八分仓", Value = quantity / 8 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F1", Name = "女九分仓", Value = quantity / 9 / ni * ni });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "F10", Name = "女1O分仓", Value = quantity / 10 / ni * ni });
        }
    }
}
