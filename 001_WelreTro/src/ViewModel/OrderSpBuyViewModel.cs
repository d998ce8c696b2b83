/*
 * Drives a buy-order form for one product family on top of OrderBuyViewModel. Entering a symbol
 * looks the security up in the quote cache and sets the price format, tick and lot size from
 * CoreCache. In limit mode it also fills a default price, then sends asset and maximum-buyable
 * queries through CoreComm. Replies come back through the Res* callbacks, which act only on
 * datasets whose token is absent or matches this form's UniqueId. Order entry goes through a
 * confirmation dialog sent with Messenger, and the insert result shows a second dialog and resets
 * the form. LastPrice is shared state that ReqBuyAvailable uses to skip repeat queries, and
 * Refresh invalidates it.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using WelreTro.Core;
using Tornenor.Quote.Core;
using WelreTro.ViewModel.Model;
using System.Collections.ObjectModel;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// Adds market-specific price and lot handling, the order-type list and the request commands
    /// and reply callbacks of this order type to the shared buy form.
    /// </summary>
    public class OrderSpBuyViewModel : OrderBuyViewModel
    {
        #region property

        /// <summary>
        /// Holds a standard numeric format such as "F3"; OrderInsert parses everything after the
        /// first character as the rounding precision, so the value must stay one letter followed by
        /// an integer.
        /// </summary>
        private String _priceFormatString;
        public String PriceFormatString
        {
            get
            {
                return _priceFormatString;
            }
            set
            {
                _priceFormatString = value;
                RaisePropertyChanged("PriceFormatString");
            }
        }

        /// <summary>
        /// Price tick kept as text; CanSubmit parses it with double.Parse, so it must hold a number
        /// whenever a price is checked.
        /// </summary>
        private String _priceIncrement;
        public String PriceIncrement
        {
            get
            {
                return _priceIncrement;
            }
            set
            {
                _priceIncrement = value;
                RaisePropertyChanged("PriceIncrement");
            }
        }

        /// <summary>
        /// Every assignment in this class sets it to "0", so CanSubmit always applies the
        /// tick-multiple check.
        /// </summary>
        private String _priceDecimals;
        public String PriceDecimals
        {
            get
            {
                return _priceDecimals;
            }
            set
            {
                _priceDecimals = value;
                RaisePropertyChanged("PriceDecimals");
            }
        }

        /// <summary>
        /// Lot size kept as text; SetQuickNumbers rounds each fraction down to a multiple of it and
        /// builds nothing when it is empty.
        /// </summary>
        private String _numIncrement;
        public String NumIncrement
        {
            get
            {
                return _numIncrement;
            }
            set
            {
                _numIncrement = value;
                RaisePropertyChanged("NumIncrement");
            }
        }

        #endregion

        public OrderSpBuyViewModel()
        {
            // The codes "0", "U" and "Y" are the values that ReqBuyAvailable and OrderInsert
            // branch on, and the chosen code is passed unchanged as the order type of the insert
            // request.
            ObservableCollection<EntrustProp> ep = new ObservableCollection<EntrustProp>();
            ep.Add(new EntrustProp() { Name = CoreResource.GetString("LIMIT_ORDER"), Value = "0" }); 
            ep.Add(new EntrustProp() { Name = CoreResource.GetString("BEST_FIVE"), Value = "U" });
            ep.Add(new EntrustProp() { Name = CoreResource.GetString("BEST_FIVE_AND_CANCEL_OR_REPOST"), Value = "Y" });
            EntrustProps = ep;

            // These defaults hold until AdjustByMarketType runs for a resolved symbol.
            PriceFormatString = "F5";
            PriceIncrement = "0.001";
            PriceDecimals = "0";
            NumIncrement = "50";

            // PriceStep stays empty until a CoreCache price-unit entry supplies a tick.
            PriceStep = "";
        }

        /// <summary>
        /// 根据市场类型决定价格刻度等
        /// </summary>
        /// <param name="security"></param>
        private void AdjustByMarketType(Security security)
        {
            // Both branches set PriceDecimals to "0"; only the display precision differs, three
            // decimals for single products and five otherwise.
            if (security.IsSingleProduct())
            {
                PriceFormatString = "F3";
                PriceDecimals = "0";
            }
            else
            {
                PriceFormatString = "F5";
                PriceDecimals = "0";
            }
            // With no cache entry for the code, the tick, PriceStep and lot size keep their
            // previous values, which may come from the symbol entered before.
            if (CoreCache.Instance().PriceUnitList.ContainsKey(security.Code))
            {
                PriceUnitModel pum = (PriceUnitModel)CoreCache.Instance().PriceUnitList[security.Code];
                // The cached step is divided by 1000 and written in invariant culture; for example
                // a PriceStep of "5" becomes "0.005", and "10" becomes "0.01".
                PriceIncrement = (double.Parse(pum.PriceStep) / 1000).ToString(CultureInfo.InvariantCulture);
                PriceStep = PriceIncrement;
                NumIncrement = pum.BuyUnit;
            }
        }

        /// <summary>
        /// Returns false when Price is null, because the nullable remainder is then null, and null
        /// compares unequal to 0.
        /// </summary>
        public bool CanSubmit()
        {
            if (PriceDecimals == "0")
            {
                // With PriceDecimals "0", submission requires the price to be an exact multiple of
                // PriceIncrement. The remainder is taken in decimal, so 10.03 % 0.01 is exactly 0.
                if (((decimal?)Price % (decimal)double.Parse(PriceIncrement)) != 0)
                {
                    return false;
                }
            }
            return true;
        }

        #region command

        public override ICommand Refresh 
        {
            get
            {
                // Every read of the property builds a new RelayCommand, so callers get a fresh
                // command each time.
                return new RelayCommand(() =>
                              {
                                  ReqQueryAsset.Execute(null);
                                  // Sets LastPrice to -999, a value that matches neither a normal
                                  // price nor the -1 and -2 mode markers, so the next
                                  // ReqBuyAvailable sends a query whatever order type is selected.
                                  LastPrice = -999;
                                  ReqBuyAvailable.Execute(null); 
                              });
            }
        }

        public override ICommand SymbolInputDone 
        {
            get
            {
                return new RelayCommand(() =>
                              {
                                  // An unknown symbol only clears the name and quick prices;
                                  // Price, Available and the tick settings stay as they were.
                                  if (QuoteCacheInstance.Instance().AllSecurities.ContainsKey(Symbol))
                                  {
                                      Security security = QuoteCacheInstance.Instance().AllSecurities[Symbol];
                                      AdjustByMarketType(security);
                                      SymbolName = security.StockName;
                                      UpPrice = security.UpPrice;
                                      SetQuickPrices(security);
                                      bool needCallForward = true;
                                      // When a TradeField is attached and already carries a price,
                                      // the command stops after the symbol details and quick
                                      // prices are set. It then sends no trend message, fills no
                                      // default price and sends no queries. An attached field with
                                      // an empty price only suppresses the trend message.
                                      if (TradeField != null)
                                      {
                                          FlashTradeField flashTradeField = (FlashTradeField)TradeField;
                                          if (!string.IsNullOrEmpty(flashTradeField.Price))
                                          {
                                              return;
                                          }
                                          else
                                          {
                                              needCallForward = false;
                                          }
                                      }                                 
                                      
                                      if (needCallForward)
                                      {
                                          SymbolField symbolField = new SymbolField();
                                          symbolField.Symbol = security.Code;
                                          // Broadcasts the resolved code as a ForwardTrend message
                                          // through MessageCenter.
                                          MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ForwardTrend, symbolField));
                                      }

                                      //价格为空，或者价格不为空且不是 --，--
                                      if (SelectedProp == null || SelectedProp.Value == "0")
                                      {
                                          // A default price is filled only in limit mode and only
                                          // when the price box is empty or zero, so a price the
                                          // user typed is never overwritten.
                                          if (security.CurrentTick != null && (null == Price || Price == 0))
                                          {
                                              double priceRet = 0;
                                              // The default is the best ask, then the latest trade
                                              // price, then the previous close, each used only
                                              // when the one before it is 0.
                                              if (security.CurrentTick.SellPrice1 != 0)
                                              {
                                                  priceRet = security.CurrentTick.SellPrice1;
                                              }
                                              else if (security.CurrentTick.NewPrice != 0)
                                              {
                                                  priceRet = security.CurrentTick.NewPrice;
                                              }
                                              else
                                              {
                                                  priceRet = security.PrevClose;
                                              }
                                              // The default is rounded to two decimals,
                                              // independent of PriceFormatString.
                                              Price = CommonUtil.FormatPriceDouble(priceRet, 2);
                                          }
                                      }
                                      ReqQueryAsset.Execute(null);
                                      ReqBuyAvailable.Execute(null);
                                  }
                                  else
                                  {
                                      SymbolName = "";
                                      SetQuickPrices(null);
                                  }
                              });
            }
        }

        public override ICommand ReqQueryAsset
        {
            get
            {
                return new RelayCommand(() => CoreComm.Instance().ReqSpQueryAsset(UniqueId));
            }
        }

        public override ICommand ReqBuyAvailable
        {
            get
            {
                return new RelayCommand(() =>
                              {
                                  // An empty symbol returns before the lock, leaving LastPrice
                                  // untouched.
                                  if (string.IsNullOrEmpty(Symbol))
                                  {
                                      return;
                                  }
                                  double priceTemp;
                                  // The lock makes the check and update of LastPrice one step, so
                                  // two calls cannot both send a query for the same price.
                                  lock (Locker)
                                  {
                                      if (SelectedProp == null || SelectedProp.Value == "0")
                                      {
                                          // In limit mode a query goes out only when the price
                                          // changed. For example, after a query at 10.5, another
                                          // call at 10.5 does nothing, while 10.6 sends a new
                                          // query and stores 10.6.
                                          if (Price != null && Price != LastPrice)
                                          {
                                              priceTemp = CommonUtil.FormatPriceDouble((double)Price, 2);
                                              CoreComm.Instance().ReqSpBuyAvailable(Symbol, priceTemp, UniqueId);
                                              LastPrice = (double)Price;
                                              Console.WriteLine("可买股price:" + LastPrice);
                                          }
                                      }
                                      else if (SelectedProp.Value == "U")
                                      {
                                          // For the market-style codes, LastPrice holds -1 ("U")
                                          // or -2 ("Y") to record the mode of the last query. The
                                          // query uses UpPrice instead of the form price and is
                                          // sent once per switch into that mode.
                                          if (LastPrice != -1.0)
                                          {
                                              CoreComm.Instance().ReqSpBuyAvailable(Symbol, UpPrice, UniqueId);
                                              LastPrice = -1.0;
                                              Console.WriteLine("可买股price:" + LastPrice);
                                          }
                                      }
                                      else if (SelectedProp.Value == "Y")
                                      {
                                          if (LastPrice != -2.0)
                                          {
                                              CoreComm.Instance().ReqSpBuyAvailable(Symbol, UpPrice, UniqueId);
                                              LastPrice = -2.0;
                                              Console.WriteLine("可买股price:" + LastPrice);
                                          }
                                      }
                                  }
                              });
            }
        }

        public ICommand OrderInsert
        {
            get
            {
                return new RelayCommand(() =>
                              {
                                  // Nothing happens unless both price and quantity are filled; no
                                  // validation through CanSubmit is done here.
                                  if (Price != null && Quantity != null)
                                  {
                                      // The price is rounded to the decimals the price box shows
                                      // (PriceFormatString, e.g. "F3") and the quantity to a whole
                                      // number before the confirmation text is built. This keeps
                                      // the dialog showing exactly the values sent in the order.
                                      double p = CommonUtil.FormatPriceDouble((double)Price, int.Parse(PriceFormatString.Substring(1)));
                                      int q = (int)CommonUtil.FormatPriceDouble((double)Quantity, 0);
                                      string msg = CoreResource.GetString("confirm_insert_sh_order") + Symbol + "，" + CoreResource.GetString("name") + SymbolName + "，";
                                      // Only limit orders show the numeric price in the
                                      // confirmation text; other order types show the order-type
                                      // name in the price position.
                                      if (SelectedProp.Value == "0")
                                      {
                                          msg += CoreResource.GetString("price") + p + "，" + CoreResource.GetString("quantity") + q + "，" + CoreResource.GetString("LIMIT_ORDER");
                                      }
                                      else
                                      {
                                          msg += CoreResource.GetString("price") + SelectedProp.Name + "，" + CoreResource.GetString("quantity") + q + "，" + CoreResource.GetString("LIMIT_ORDER");
                                      }
                                      // The callback runs when the dialog closes, and the order is
                                      // sent only on OK or Yes, so Cancel discards it.
                                      DialogMessage dm = new DialogMessage(msg, (result) =>
                                      {
                                          if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                                          {
                                              // The insert uses the rounded p and q captured when
                                              // the dialog was built, sends "B" as the side and
                                              // passes the selected order-type code.
                                              CoreComm.Instance().ReqSpOrderInsert(Symbol, p, q, "B", SelectedProp.Value, UniqueId);
                                          }
                                      });
                                      dm.Caption = CoreResource.GetString("confirm_order");
                                      dm.Button = MessageBoxButton.OKCancel;
                                      dm.Icon = MessageBoxImage.Question;
                                      // The dialog is sent with UniqueId as the Messenger token,
                                      // so only receivers registered under this form's token get
                                      // it.
                                      Messenger.Default.Send(dm, UniqueId);
                                  }
                              });
            }
        }

        #endregion

        #region callback

        /// <summary>
        /// 查询资产结果回调
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpQueryAsset(WfDataSet dataset)
        {
            // A dataset without a token is processed by every form; one with a token is processed
            // only by the form whose UniqueId matches.
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }
            // Only the first row is read, and MoneyAvailable is left unchanged on error or on an
            // empty result.
            if (dataset.ReturnCode == 0 && dataset.Value.Count > 0)
            {
                MoneyAvailable = dataset.Value[0]["可用金额"];
            }
        }

        /// <summary>
        /// 查询最大可买股数结果回调
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpBuyAvailable(WfDataSet dataset)
        {
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }

            // On success the first row's max_buy_shares_num becomes Available; any nonzero return
            // code clears it to an empty string.
            Available = dataset.ReturnCode == 0 
                        ? dataset.Value[0]["max_buy_shares_num"] : string.Empty;
        }

        /// <summary>
        /// 委托下单结果回调
        /// </summary>
        /// <param name="dataset"></param>
        public override void ResSpOrderInsert(WfDataSet dataset)
        {
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }
            DialogMessage dm;
            if (dataset.ReturnCode == 0)
            {
                // A successful return code counts as success only when a first row exists and its
                // pdt_status is missing or "0"; any other status shows that row's desc as a
                // failure.
                if ((dataset.Value != null) && (!dataset.Value[0].ContainsKey("pdt_status") || dataset.Value[0]["pdt_status"] == "0"))
                {
                    string message = CoreResource.GetString("order_successful") + dataset.Value[0]["desc"];
                    dm = new DialogMessage(message, (result) => {
                        // Closing the success dialog broadcasts RefreshCurQuerySp without a token
                        // and sends ED_LINK_MI to this form's token.
                        Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.RefreshCurQuerySp, null));
                        Messenger.Default.Send(new NotificationMessage(NotifyType.ED_LINK_MI),UniqueId);
                    });
                    dm.Caption = CoreResource.GetString("order_successfully");
                    dm.Button = MessageBoxButton.OK;
                    dm.Icon = MessageBoxImage.Asterisk;
                }
                else 
                {
                    string message = dataset.Value[0]["desc"];
                    dm = new DialogMessage(message, (result) =>
                    {
                        Messenger.Default.Send(new NotificationMessage(NotifyType.LINK_MI_BACK), UniqueId);
                    });
                    dm.Caption = CoreResource.GetString("order_failed");
                    dm.Button = MessageBoxButton.OK;
                    dm.Icon = MessageBoxImage.Error;
                }                
                // The form is reset for both outcomes of a return code of 0; after a nonzero
                // return code the inputs are kept.
                ResetExceptSymbol.Execute(null);
            }
            else
            {
                string message = dataset.ErrorInfo;
                dm = new DialogMessage(message, (result) => {
                    Messenger.Default.Send(new NotificationMessage(NotifyType.LINK_MI_BACK), UniqueId);
                });
                dm.Caption = CoreResource.GetString("order_failed");
                dm.Button = MessageBoxButton.OK;
                dm.Icon = MessageBoxImage.Error;
            }
            // A single send covers all three outcomes, since each branch has assigned dm.
            Messenger.Default.Send(dm, UniqueId);
        }

        #endregion

        public override void SetQuickNumbers(long quantity)
        {
            // The list is cleared first, so an empty NumIncrement leaves no quick quantities at
            // all.
            QuickNumbers.Clear();
            if (string.IsNullOrEmpty(NumIncrement))
            {
                return;
            }
            int increment = int.Parse(NumIncrement);
            // The maximum entry keeps the full quantity and is not rounded to the lot size.
            QuickNumbers.Add(new QuickNumber() { ShortKey = "E", Name = "[E]最大", Value = quantity });
            // Integer division rounds each fraction down to a whole lot. For example, quantity
            // 1234 with increment 50 gives 1234 / 2 = 617, then 617 / 50 = 12, then 12 * 50 = 600.
            QuickNumbers.Add(new QuickNumber() { ShortKey = "W", Name = "[W]1/2", Value = quantity / 2 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "R", Name = "[R]1/3", Value = quantity / 3 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "T", Name = "[T]1/4", Value = quantity / 4 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "Y", Name = "[Y]1/5", Value = quantity / 5 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "U", Name = "[U]1/6", Value = quantity / 6 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "I", Name = "[I]1/7", Value = quantity / 7 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "O", Name = "[O]1/8", Value = quantity / 8 / increment * increment });
            QuickNumbers.Add(new QuickNumber() { ShortKey = "[", Name = "[[]1/9", Value = quantity / 9 / increment * increment });
            // With quantity 480 and increment 50 the tenth is 48 / 50 = 0, so small fractions can
            // come out as zero.
            QuickNumbers.Add(new QuickNumber() { ShortKey = "]", Name = "[]]1/10", Value = quantity / 10 / increment * increment });
        }
    }
}
