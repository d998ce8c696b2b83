using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.Core;
using Tornenor.Indicator;
using System.Threading;
using Tornenor.Quote;

namespace WelreTro.Common
{
    public class CommonQuoteView : UserControl, IQuoteView, ITradeAccept, ICommonAccept, IDisposable
    {
        public readonly string UniqueId;
        protected SynchronizationContext SynContext;

        protected CommonQuoteView()
        {
            // A new GUID per instance is the key for both CoreComm registrations, so two views of
            // the same type do not replace each other's entries.
            UniqueId = Guid.NewGuid().ToString();
            // The context is captured on Initialized rather than in the constructor, so it holds
            // the context current when the control is initialized, normally the UI thread's. It
            // stays null until then, so subclasses must not post to it before initialization.
            Initialized += delegate { SynContext = SynchronizationContext.Current; };
            // Arrow keys are marked handled first, then UserKeyDown is raised. The handler sees
            // the key whether or not it was filtered, so subclasses and subscribers still get
            // arrow keys.
            KeyDown += (sender, e) =>
            {
                FilterKeyEvent(e);
                OnUserKeyDown(e);
            };
            // Teardown runs only when the hosting window closes or, in a Windows Forms host, the
            // ParentPanel is disposed; not when the control is unloaded.
            // It disposes the DataContext if that is IDisposable and then unregisters from
            // CoreComm and the Messenger. Without it, the CoreComm singleton keeps a reference to
            // this view and keeps calling its handlers after the window is gone.
            Action dispose = () =>
            {
                var context = DataContext as IDisposable;
                if (context != null)
                {
                    context.Dispose();
                }
                UnRegister();
            };
            Loaded += (sender, args) =>
                      {
                          // The window can only be found once the control is in a visual tree, so
                          // the hookup waits for Loaded. A control hosted in a Windows Forms panel
                          // gets null here and tears itself down when its ParentPanel is disposed.
                          Window w = Window.GetWindow(this);
                          if (w != null)
                          {
                              // Loaded can fire more than once, for example when the control is
                              // re-parented or a tab is reselected. Each time another Closed
                              // handler is attached, so the DataContext may be disposed and
                              // UnRegister called several times when the window closes.
                              w.Closed += (o, eventArgs) => dispose();
                          }
                          else if (ParentPanel != null)
                          {
                              ParentPanel.Disposed += (o, eventArgs) => dispose();
                          }
                      };
            // Registration happens in the constructor, keyed by UniqueId, so the view receives
            // trade and common replies as soon as it is built, before it is loaded or shown.
            Register();
        }

        /// <summary>
        /// Hosts that place this WPF control in a Windows Forms panel keep that panel here, so the
        /// view tears itself down when the panel is disposed.
        /// </summary>
        public System.Windows.Forms.Panel ParentPanel { get; set; }

        #region IQuoteView 成员

        public event SymDelegate RequestTrend;
        public event SymBarIntervalDelegate RequestCandle;
        public event SymDelegate RequestRealTime;
        public event SymDelegate RequestLimitTick;
        public event SymDelegate RequestStockTick;
        public event SymDelegate ForwardTrend;
        public event SymBarIntervalDelegate ForwardCandle;
        public event VoidDelegate ForwardQuoteList;
        public event SymDelegate AddPortfolio;
        public event SymDelegate RemovePortfolio;
        public event PortfolioDelegate CheckPortfolio;
        public event ObjectDelegate UserKeyDown;

        public void SetFocus()
        {
            Focus();
        }

        /// <summary>
        /// Empty default handlers. A subclass overrides only the feeds it shows; any feed not
        /// overridden is silently ignored.
        /// </summary>
        public virtual void GotTick(Tick tick, bool isAutoPush)
        {
        }

        public virtual void GotSimpleTick(List<SimpleTick> list)
        {
        }

        public virtual void GotTrend(TrendList list)
        {
        }

        public virtual void GotCandle(AnsDayData list)
        {
        }

        /// <summary>
        /// RefreshPage is not virtual and is empty, so subclasses cannot override it and calling it
        /// has no effect.
        /// </summary>
        public void RefreshPage()
        {
        }

        protected virtual void OnRequestTrend(string symbol)
        {
            // Each On... method is a no-op when nothing is subscribed. Subclasses override these
            // to change or block a request before it is raised.
            if (RequestTrend != null)
            {
                RequestTrend(symbol);
            }
        }

        protected virtual void OnRequestCandle(string symbol, int interval)
        {
            if (RequestCandle != null)
            {
                RequestCandle(symbol, interval);
            }
        }

        protected virtual void OnRequestRealTime(string symbol)
        {
            if (RequestRealTime != null)
            {
                RequestRealTime(symbol);
            }
        }

        protected virtual void OnRequestLimitTick(string symbol)
        {
            if (RequestLimitTick != null)
            {
                RequestLimitTick(symbol);
            }
        }

        protected virtual void OnForwardTrend(string symbol)
        {
            if (ForwardTrend != null)
            {
                ForwardTrend(symbol);
            }
        }

        /// <summary>
        /// Callers that give no interval get 16. That value goes unchanged to ForwardCandle
        /// handlers, which decide what it means.
        /// </summary>
        protected virtual void OnForwardCandle(string symbol, int interval = 16)
        {
            if (ForwardCandle != null)
            {
                ForwardCandle(symbol, interval);
            }
        }

        protected virtual void OnForwardQuoteList()
        {
            if (ForwardQuoteList != null)
            {
                ForwardQuoteList();
            }
        }

        protected virtual void OnAddPortfolio(string symbol)
        {
            if (AddPortfolio != null)
            {
                AddPortfolio(symbol);
            }
        }

        protected virtual void OnRemovePortfolio(string symbol)
        {
            if (RemovePortfolio != null)
            {
                RemovePortfolio(symbol);
            }
        }

        /// <summary>
        /// With no subscriber the symbol counts as not in the portfolio. With several subscribers,
        /// the return value comes only from the last one invoked.
        /// </summary>
        protected virtual bool IsInPortfolio(string symbol)
        {
            if (CheckPortfolio != null)
            {
                return CheckPortfolio(symbol);
            }

            return false;
        }

        protected virtual void OnUserKeyDown(KeyEventArgs e)
        {
            if (UserKeyDown != null)
            {
                // Only the Key value is forwarded, boxed as an object. Subscribers cannot see the
                // original event args or set Handled.
                UserKeyDown(e.Key);
            }
        }

        // 过滤KeyDown事件，避免重复触发
        private void FilterKeyEvent(KeyEventArgs e)
        {
            // Only the four arrow keys are marked handled. That stops them bubbling further up the
            // tree; every other key passes through unchanged.
            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                case Key.Right:
                case Key.Down:
                    e.Handled = true;
                    break;
            }
        }

        protected string FundAccount { get; set; }

        #endregion

        #region 接口方法

        private void Register()
        {
            CoreComm.Instance().RegisterTradeAccept(UniqueId, this);
            CoreComm.Instance().RegisterCommonAccept(UniqueId, this);
        }

        /// <summary>
        /// Virtual so subclasses can release their own registrations too. An override should call
        /// the base so the CoreComm entries and the Messenger registration are still removed.
        /// </summary>
        public virtual void UnRegister()
        {
            CoreComm.Instance().UnRegisterTradeAccept(UniqueId);
            CoreComm.Instance().UnRegisterCommonAccept(UniqueId);
            // Messenger.Default.Unregister(this) removes every message registration made with this
            // instance as the recipient, including ones made by subclasses.
            Messenger.Default.Unregister(this);
        }

        //响应资金账户数据查询，用于单例版
        public virtual void ResData(WfDataSet dataset)
        {
        }

        //响应用户登录，用于单例版
        public virtual void ResUserLogin(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应最大可开张数查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResBuyAvailable(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约下单
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResOrderInsert(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约下单委托撤单
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResOrderAction(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应持仓查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryPosition(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约可撤委托查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryCancelOrder(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约委托查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryOrder(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约成交查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryTrade(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约资产情况查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryAsset(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约看盘开户行信息查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryBank(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应出入金申请
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResCashInOutInsert(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应出入金撤单请求
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResCashInOutAction(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约看盘出入金查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryCashInOut(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约出入金历史流水
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryHisCashInOut(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约历史成交查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryHisTrade(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应历史交割查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryHisDelivery(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约历史匹配信息查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryHisMatchinfo(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约幸运数历史查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryHisLuckyinfo(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约交易密码操作
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResPasswordAction(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约客户信息操作
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResClientInfoAction(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约客户基本信息查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryClientInfo(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约客户非冻结积分以及等级查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryClientLevel(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约客户冻结积分查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryClientIntegral(WfDataSet dataset)
        {
        }

        /// <summary>
        ///响应客户未解冻积分查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ReqQueryClientScoreUnfreeze(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 重置委托管理、资产管理、持仓管理等信息
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// 响应现货最大可买查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpBuyAvailable(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货最大可卖查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpSellAvailable(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货资金转账转入
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpFundsIn(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货资金转账转出
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpFundsOut(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货委托下单
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpOrderInsert(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货委托撤单
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpOrderWithdraw(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货当前可撤委托查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryCancelOrder(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货当前委托查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryOrder(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货当前成交查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryTrade(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货历史成交查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryHisTrade(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货历史委托查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryHisEntrust(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货历史交割查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryHisDelivery(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货账户资金发生额查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryAsset(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货账户总持仓市值查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryPosition(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货资金转账历史流水
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryHisAssetTransfer(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货当前资金转账
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryAssetTransfer(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应现货当日开仓量查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpOpenSearch(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应按持仓合约类型查询持仓明细
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQueryPositionSingleProduct(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应申请交割
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpDeliveryApply(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应申请取消交割
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpCancelDeliveryApply(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约新股认购
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpNewSubscribe(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约新股认购查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQuerySubscribe(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约新股认购配售查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQuerySubscribeInfo(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约新股认购配号及配售查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQuerySubscribeDistribution(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应合约新股中签查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSpQuerySubscribeSuccess(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户登录
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResClientLogin(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应修改客户资料
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResModifyClientInfo(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应修改交易密码
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResModifyPassword(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户主银行查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryMainBank(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户主银行入金
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResCashInApply(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户主银行出金
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResCashOutApply(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户出入金撤单
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResCashInOutCancel(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户出入金流水查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryClientCashInOut(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户出入金历史流水查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryClientHisCashInOut(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应客户签约银行查询
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryClientBroker(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 响应查询客户信息
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryUserInfo(WfDataSet dataset)
        {
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Dispose unregisters the view from CoreComm and the Messenger. The DataContext is still
        /// disposed only by the window-closed handler set up in the constructor.
        /// </summary>
        public void Dispose()
        {
            UnRegister();
        }

        #endregion

        /// <summary>
        /// 公共响应接口查询公共数据
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResCommonData(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 公共响应接口预加载数据
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResLoad(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 公共响应接口查询股份信息
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResQueryShareInfo(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 公共响应接口预加载票据数据
        /// </summary>
        /// <param name="dataset">传输对象</param>
        public virtual void ResSuggest(WfDataSet dataset)
        {
        }

        /// <summary>
        /// 公共响应接口客户端登录认证
        /// </summary>
        /// <param name="dataSet">传输对象</param>
        public virtual void ResRegister(WfDataSet dataSet)
        {
        }

        /// <summary>
        /// 公共响应接口注册快速通道
        /// </summary>
        /// <param name="dataSet">传输对象</param>
        public virtual void ResRegisterFastChannel(WfDataSet dataSet)
        {
        }

        /// <summary>
        /// 公共响应接口注册登录消息推送
        /// </summary>
        /// <param name="dataSet">传输对象</param>
        public virtual void ResMsgPush(WfDataSet dataSet)
        {
        }

        /// <summary>
        /// 响应快速通道请求
        /// </summary>
        /// <param name="dataSet">传输对象</param>
        public void ResSend2FastChannel(WfDataSet dataSet)
        {
        }
    }
}
