/*
 * Backs a new-share subscription form. Entering a stock code sends a query for the issue's terms,
 * and the reply fills the bound string properties and then triggers an asset query. The asset
 * reply turns the money available into the largest quantity that can be subscribed. Replies arrive
 * through the overridden Res* methods of the base view model. UniqueId ties this instance to its
 * requests, its confirmation dialog and the asset replies it accepts, and a subscription request
 * is sent only after the user confirms a dialog built from the current fields.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Tornenor.Base.Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Expression.Controls;
using System.Windows;
using WelreTro.Core;

namespace WelreTro.ViewModel
{
    public class SubscribeSpViewModel : Base.CommonViewModel
    {
        /// <summary>
        /// All fields hold raw strings from service rows or user input; the numeric ones are parsed
        /// only in ResSpQueryAsset, where an unparsable value counts as zero.
        /// </summary>
        private string _distributionCompany;
        private string _distributionDate;
        private string _launchDate;
        private string _lssuePrice;
        private string _maxSubscribeNum;
        private string _minSubscribeNum;

        private string _stockCode;
        private string _stockName;
        private string _subscribDate;
        private string _totalShares;
        private string _yaoHaoDate;
        private string _moneyAvailable;
        private string _available;
        private string _numIncrement;

        public string StockCode
        {
            get { return _stockCode; }
            set
            {
                _stockCode = value;
                this.RaisePropertyChanged("StockCode");
            }
        }

        public string StockName
        {
            get { return _stockName; }
            set
            {
                _stockName = value;
                this.RaisePropertyChanged("StockName");
            }
        }

        public string MinSubscribeNum
        {
            get { return _minSubscribeNum; }
            set
            {
                _minSubscribeNum = value;
                this.RaisePropertyChanged("MinSubscribeNum");
            }
        }

        public string MaxSubscribeNum
        {
            get { return _maxSubscribeNum; }
            set
            {
                _maxSubscribeNum = value;
                this.RaisePropertyChanged("MaxSubscribeNum");
            }
        }

        public string TotalShares
        {
            get { return _totalShares; }
            set
            {
                _totalShares = value;
                this.RaisePropertyChanged("TotalShares");
            }
        }

        public string SubscribDate
        {
            get { return _subscribDate; }
            set
            {
                _subscribDate = value;
                this.RaisePropertyChanged("SubscribDate");
            }
        }

        public string YaoHaoDate
        {
            get { return _yaoHaoDate; }
            set
            {
                _yaoHaoDate = value;
                this.RaisePropertyChanged("YaoHaoDate");
            }
        }

        public string DistributionDate
        {
            get { return _distributionDate; }
            set
            {
                _distributionDate = value;
                this.RaisePropertyChanged("DistributionDate");
            }
        }

        public string DistributionCompany
        {
            get { return _distributionCompany; }
            set
            {
                _distributionCompany = value;
                this.RaisePropertyChanged("DistributionCompany");
            }
        }

        public string LaunchDate
        {
            get { return _launchDate; }
            set
            {
                _launchDate = value;
                this.RaisePropertyChanged("LaunchDate");
            }
        }

        public string IssuePrice
        {
            get { return _lssuePrice; }
            set
            {
                _lssuePrice = value;
                this.RaisePropertyChanged("IssuePrice");
            }
        }

        public string MoneyAvailable
        {
            get { return _moneyAvailable; }
            set
            {
                _moneyAvailable = value;
                this.RaisePropertyChanged("MoneyAvailable");
            }
        }

        public string Available
        {
            get { return _available; }
            set
            {
                _available = value;
                this.RaisePropertyChanged("Available");
            }
        }

        /// <summary>
        /// Starts at "1" in the constructor and on reset, and takes the DistributionCompany value
        /// when the issue terms arrive.
        /// </summary>
        public string NumIncrement
        {
            get { return _numIncrement; }
            set
            {
                _numIncrement = value;
                this.RaisePropertyChanged("NumIncrement");
            }
        }

        /// <summary>
        /// Raises no change notification; it is passed with every request and used as the Messenger
        /// token, so it has to be set before requests are sent if replies and dialogs are to reach
        /// this instance.
        /// </summary>
        private string _uniqueId;
        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        public SubscribeSpViewModel()
        {
            NumIncrement = "1";
        }

        /// <summary>
        /// Each read builds a new RelayCommand; the action clears every displayed field except
        /// StockCode so that a new code can be queried.
        /// </summary>
        public System.Windows.Input.ICommand ResetExceptSymbol
        {
            get
            {
                return new RelayCommand(ResetExceptSymbolAction);
            }
        }

        public System.Windows.Input.ICommand ReqQueryAsset
        {
            get
            {
                return new RelayCommand(ReqQueryAssetAction);
            }
        }

        /// <summary>
        /// Marks the name as not found when the code is empty or absent from the quote cache's
        /// AllSecurities, but sends the query in both cases; the result comes back through
        /// ResSpQuerySubscribeInfo.
        /// </summary>
        public void SendReqSpQuerySubscribeInfo()
        {
            if (string.IsNullOrEmpty(StockCode) || !Tornenor.Quote.Core.QuoteCacheInstance.Instance().AllSecurities.ContainsKey(StockCode))
            {
                StockName = "无此代码";
            }
            CoreComm.Instance().ReqSpQuerySubscribeInfo(StockCode, UniqueId);
        }

        /// <summary>
        /// applyAmount is passed on as text without parsing.
        /// </summary>
        public void SendReqSpNewSubscribe(string applyAmount)
        {
            string msg = "证券代码：" + StockCode + "， 证券名称：" + StockName + "， 发行价： " + IssuePrice + "， 操作数量：" + applyAmount + "， 确定委托申购吗？";
            DialogMessage dialog = new DialogMessage(msg, result =>
            {
                // The callback reads StockCode and IssuePrice when the user answers, not when the
                // dialog was built, and it sends only on OK or Yes.
                if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                {
                    CoreComm.Instance().ReqSpNewSubscribe(StockCode, IssuePrice, applyAmount, UniqueId);
                }
            });
            dialog.Caption = "确认信息";
            dialog.Button = MessageBoxButton.OKCancel;
            dialog.Icon = MessageBoxImage.Question;
            // Sent with UniqueId as the token, so only a recipient registered under that token
            // receives the dialog.
            Messenger.Default.Send(dialog, UniqueId);
        }
        public override void ResSpQuerySubscribeInfo(WfDataSet dataset)
        {
            // A zero ReturnCode means success; the first row supplies every field, and a missing
            // key gives an empty string through GetDicValue.
            if (dataset.ReturnCode == 0)
            {
                if (dataset.Value.Count > 0)
                {
                    StockName = GetDicValue(dataset.Value[0], "NAME");
                    MinSubscribeNum = GetDicValue(dataset.Value[0], "SGMIN");
                    MaxSubscribeNum = GetDicValue(dataset.Value[0], "SGMAX");
                    TotalShares = GetDicValue(dataset.Value[0], "FXSL");
                    SubscribDate = GetDicValue(dataset.Value[0], "SJZQSGR");
                    YaoHaoDate = GetDicValue(dataset.Value[0], "ZQBZHSJ");
                    DistributionDate = GetDicValue(dataset.Value[0], "KHFXSJ");
                    DistributionCompany = GetDicValue(dataset.Value[0], "KHFXSL");
                    LaunchDate = GetDicValue(dataset.Value[0], "ZQSSGSJ");
                    IssuePrice = GetDicValue(dataset.Value[0], "FXJG");
                    // The increment copies the value read from KHFXSL, the same number
                    // ResSpQueryAsset uses as the lot size when rounding.
                    NumIncrement = DistributionCompany;
                }
                // The asset query follows the field updates, even when no row came back, so its
                // reply is computed with the freshly set IssuePrice and limits.
                ReqQueryAsset.Execute(null);
            }
            else
            {
                // CheckBeginInvokeOnUI shows the message box on the UI thread whatever thread
                // delivers the reply.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, Tornenor.Base.Core.CoreResource.GetString("common_messagebox_title"), MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// Returns an empty string instead of throwing when the row lacks the key.
        /// </summary>
        private string GetDicValue(Dictionary<string, string> dic, string key)
        {
            if (dic.ContainsKey(key))
            {
                return dic[key];
            }
            else
            {
                return "";
            }
        }

        public override void ResSpNewSubscribe(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show("新股申购成功", "系统提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                });
                // Broadcast without a token, so any CtrlMessage listener can refresh its
                // subscription list.
                Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.RefreshCurQuerySpSubscribe, null));
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, Tornenor.Base.Core.CoreResource.GetString("common_messagebox_title"), MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        public override void ResSpQueryAsset(WfDataSet dataset)
        {
            // Replies tagged for another instance are dropped; a reply with no token is accepted.
            if (dataset.Token != null && dataset.Token.CtrlToken != UniqueId)
            {
                return;
            }
            if (dataset.ReturnCode == 0)
            {
                if (dataset.Value.Count > 0)
                {
                    // Indexing this directly throws if the row has no 可用金额 key, unlike the
                    // fields read through GetDicValue.
                    MoneyAvailable = dataset.Value[0]["可用金额"];

                    // Without an issue price no quantity is computed, and Available keeps its
                    // previous value.
                    if (!string.IsNullOrEmpty(IssuePrice))
                    {
                        // TryParse leaves 0 on failure, and a zero price, lot size, minimum or
                        // maximum switches off the step that uses it.
                        double _floatPrice = 0;
                        double.TryParse(IssuePrice, out _floatPrice);

                        double _floatMoneyAvailable = 0;
                        double.TryParse(MoneyAvailable, out _floatMoneyAvailable);

                        int _distributionCompany = 0;
                        int.TryParse(DistributionCompany, out _distributionCompany);

                        int _minSubscribeNum = 0;
                        int.TryParse(MinSubscribeNum, out _minSubscribeNum);

                        int _maxSubscribeNum = 0;
                        int.TryParse(MaxSubscribeNum, out _maxSubscribeNum);

                        if (_floatPrice > 0)
                        {
                            // Example: money 10000 at price 10.5 gives 952 after truncation; with
                            // lot 500, minimum 500 and maximum 10000 this becomes 500, which
                            // passes both limits, so Available is "500".
                            int _available = (int)(_floatMoneyAvailable / _floatPrice);
                            if (_distributionCompany > 0)
                            {
                                // Integer division rounds down to a whole multiple of the lot, for
                                // example 952 / 500 * 500 = 500.
                                _available = _available / _distributionCompany * _distributionCompany;
                            }

                            // A quantity below the minimum cannot be subscribed, so it drops to 0
                            // instead of being raised.
                            if (_minSubscribeNum > 0 && _available < _minSubscribeNum)
                            {
                                _available = 0;
                            }

                            // The cap applies after lot rounding, so the result equals
                            // MaxSubscribeNum even if that is not a lot multiple.
                            if (_maxSubscribeNum > 0 && _available > _maxSubscribeNum)
                            {
                                _available = _maxSubscribeNum;
                            }
                            // The invariant culture keeps the number free of culture-specific
                            // formatting.
                            Available = _available.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }

        private void ResetExceptSymbolAction()
        {
            StockName = string.Empty;
            IssuePrice = string.Empty;
            MoneyAvailable = string.Empty;
            Available = string.Empty;
            NumIncrement = "1";
            MinSubscribeNum = string.Empty;
            MaxSubscribeNum = string.Empty;
            TotalShares = string.Empty;
            SubscribDate = string.Empty;
            YaoHaoDate = string.Empty;
            DistributionDate = string.Empty;
            DistributionCompany = string.Empty;
            LaunchDate = string.Empty;
            IssuePrice = string.Empty;
        }

        /// <summary>
        /// The reply is handled by ResSpQueryAsset, which filters on the same UniqueId.
        /// </summary>
        private void ReqQueryAssetAction()
        {
            CoreComm.Instance().ReqSpQueryAsset(UniqueId);
        }
    }
}
