/*
 * A WPF container that hosts the quote views (quote list, trend, K-line, tick, multi-chart, price
 * distribution, multi-period chart and stage ranking), shows one at a time and routes requests,
 * navigation and market data between them. Every hosted view's request and forward events are
 * wired to handlers here. Those handlers either re-raise this control's own events or call
 * QuoteComm directly, then switch which view is visible. _viewList is kept in most-recently-shown
 * order, so hiding a view brings back the one shown before it. Control messages arrive through the
 * MVVM Light Messenger, are marshalled onto the UI thread and are dispatched in DoHandleMessage.
 * Data pushed by QuoteComm (ticks, trends, candles, simple ticks, init info) fans out to the
 * hosted views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Common;
using Tornenor.Quote.Core;
using Tornenor.Quote.Model;
using Tornenor.Quote.View;
using Tornenor.Quote.View.BidAsk;
using Tornenor.Quote.View.Candle;
using Tornenor.Quote.View.DrawingTool;
using Tornenor.Quote.View.GeneralSort;
using Tornenor.Quote.View.PriceDistribute;
using Tornenor.Quote.View.QuoteGroup;
using Tornenor.Quote.View.SectionStatistical;
using Tornenor.Quote.View.StageSort;
using Tornenor.Quote.View.Trend;
using Tornenor.Quote.ViewModel;

namespace Tornenor.Quote
{
    /// <summary>
    /// 主行情界面
    /// </summary>
    public partial class MainQuote : Border, IQuoteView
    {
        public System.Windows.Forms.Panel ParentPanel { get; set; }
        /// <summary>
        /// Assigned in OnLoaded from Window.GetWindow, so it is null until Loaded and stays null if
        /// this control is not inside a WPF Window.
        /// </summary>
        public Window ParentWindow { get; private set; }

        /// <summary>
        /// 悬浮窗
        /// </summary>
        private WindowSpirit _spiritWindow;

        /// <summary>
        /// The Request events let a host take over data requests: each OnRequest handler raises its
        /// event when it has a subscriber and returns, and only calls QuoteComm itself when nobody
        /// is subscribed.
        /// </summary>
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

        /// <summary>
        /// 主界面控件嵌套层级管理
        /// </summary>
        private readonly List<IQuoteView> _viewList = new List<IQuoteView>();

        /// <summary>
        /// Order matters: resources are merged before InitializeComponent so XAML resource lookups
        /// can resolve, and InitUserLayout runs after it because the named view fields are only
        /// assigned there.
        /// </summary>
        public MainQuote()
        {
            // Adds the theme dictionary to application-level resources, so it is visible to every
            // element in the application, not only to this control.
            LoadResource();
            InitializeComponent();
            // InitUserLayout reads ViewQuoteGroup, ViewTrend and the other named views, which are
            // null before InitializeComponent.
            InitUserLayout();

            // Loaded is where the parent Window first exists, which the floating window needs as
            // its Owner.
            Loaded += OnLoaded;
            KeyDown += OnKeyDown;

            //消息通道
            Messenger.Default.Register<CtrlMessage>(this, message =>
            {
                // Messenger invokes handlers on the sender's thread; CheckBeginInvokeOnUI runs the
                // action at once on the UI thread and otherwise queues it, so DoHandleMessage can
                // touch controls.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    DoHandleMessage(message);
                });
            });

            // 注册TCP返回信息
            InitQuoteComm();
        }

        /// <summary>
        /// Each call adds the dictionary again, so the number of merged copies equals the number of
        /// MainQuote instances built.
        /// </summary>
        private void LoadResource()
        {
            ResourceDictionary rd = CoreResource.GetResourceDictionary(this, "Themes/Generic.xaml");
            Application.Current.Resources.MergedDictionaries.Add(rd);
        }

        #region loaded

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Window.GetWindow returns null when this control is not hosted in a Window; the
            // floating window's Owner is then null as well.
            ParentWindow = Window.GetWindow(this);
            _spiritWindow = new WindowSpirit
            {
                Owner = ParentWindow,
                MoveAction = () =>
                {
                    // Docks the floating window at this control's bottom-right corner; e.g.
                    // control at screen (100,50), size 800x600, floating window 200x150 gives Top
                    // = 50+600-150 = 500 and Left = 100+800-200 = 700.
                    Point location = PointToScreen(new Point(0, 0));
                    double top = location.Y + ActualHeight - _spiritWindow.Height;
                    double left = location.X + ActualWidth - _spiritWindow.Width;
                    _spiritWindow.Top = top;
                    _spiritWindow.Left = left;
                }
            };

            // 报价器，默认为报价系列界面
            OnForwardQuoteList();
            DrawingToolEngine.GetInstance().LoadConfig();//恢复配置
        }

        #endregion

        #region quote event

        //定义快捷键 F3 F4
        private void OnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // The source element's type is captured up front so the popup input at the end can be
            // skipped while the user types in a TextBox.
            var list = keyEventArgs.OriginalSource;
            var type = list.GetType();
            if (keyEventArgs.Key == Key.None)
            {
                return;
            }

            // Only the Ctrl+M case returns early; F3, F4, F6 and unmatched keys continue to the
            // floating-window input check below.
            switch (keyEventArgs.Key)
            {
                case Key.F3://上一个证券  
                    // F3 jumps to the first node of the linked list stored under key 0x1200.
                    // OnForwardTrend clears that list unless the code carries ":sortlist".
                    if (QuoteCacheInstance.Instance().InitLinkedSecurities.ContainsKey(0x1200))
                    {
                        var cache = QuoteCacheInstance.Instance().InitLinkedSecurities[0x1200].First;
                        if (cache != null)
                        {
                            OnForwardTrend(cache.Value.Code);
                        }
                    }
                    break;
                case Key.F4: //下一个证券
                    if (QuoteCacheInstance.Instance().InitLinkedSecurities.ContainsKey(0x1200))
                    {
                        var cache = QuoteCacheInstance.Instance().InitLinkedSecurities[0x1200].First;
                        // When the list is empty, First is null, so next is null and nothing
                        // happens. A one-element list also has no Next, so F4 does nothing then.
                        LinkedListNode<Security> next = cache != null ? cache.Next : null;
                        if (next != null)
                        {
                            OnForwardTrend(next.Value.Code);
                        }
                    }
                    break;
                case Key.F6: // 自选
                    OnForwardPortfolio();
                    break;
                case Key.M: //多证券报价
                    // Ctrl+M is marked handled and returns so the M key is not also fed to the
                    // floating window as code input.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        // The message carries null data, so the GotMultiQuoteRequest case in
                        // DoHandleMessage leaves code empty and builds the multi chart from the
                        // whole quote list.
                        Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotMultiQuoteRequest, null));
                        keyEventArgs.Handled = true;
                        return;
                    }
                    break;
            }

            // This is an exact type match, so keys typed into a plain TextBox stay there instead
            // of opening the floating window.
            if (type != typeof(TextBox))
            {
                //悬浮框
                string codeInput = CommonUtil.ResolveKeyInput(keyEventArgs);
                // A non-empty result opens the floating window pre-filled with that input and
                // consumes the key.
                if (codeInput != string.Empty)
                {
                    _spiritWindow.DoActive(codeInput);
                    keyEventArgs.Handled = true;
                }
            }
        }

        #endregion

        #region api

        /// <summary>
        /// 注册行情通讯接口
        /// </summary>
        private void InitQuoteComm()
        {
            // 每次发送连接上服务器请求之后返回
            QuoteComm.Instance().GotInitInfo += GotInitInfo;

            // 异步返回数据
            QuoteComm.Instance().GotTick += GotTick;
            // GotTick, GotTrend and GotSimpleTick call views on whatever thread QuoteComm raises
            // them, while GotCandle and GotInitInfo marshal to the UI thread themselves.
            QuoteComm.Instance().GotTrend += GotTrend;
            QuoteComm.Instance().GotCandle += GotCandle;
            // All handlers are attached before QuoteComm.Init is called, so any callback raised by
            // Init already has a subscriber.
            QuoteComm.Instance().GotSimpleTick += GotSimpleTick;

            // 进行QuoteComm的初始化动作
            QuoteComm.Instance().Init();
        }

        #endregion

        #region initial quotation interface

        /// <summary>
        /// 初始化默认界面
        /// </summary>
        private void InitUserLayout()
        {
            // The insertion order is the initial back-navigation order. Before any view is brought
            // forward, hiding a view reveals whichever entry is then at index 0.
            _viewList.Add(ViewQuoteGroup);
            _viewList.Add(ViewTrend);
            _viewList.Add(ViewKLine);
            _viewList.Add(ViewTick);
            _viewList.Add(ViewMultiChart);
            _viewList.Add(ViewPriceDistribute);
            _viewList.Add(ViewMultiPeriodChart);
            _viewList.Add(StageRanking);

            // Each hosted view's events are routed to the same handlers, so for example a
            // ForwardTrend raised by the quote list switches this container to the trend view.
            foreach (IQuoteView ctrl in _viewList)
            {
                ctrl.RequestTrend += OnRequestTrend;
                ctrl.RequestCandle += OnRequestCandle;
                ctrl.RequestRealTime += OnRequestRealTime;
                ctrl.RequestLimitTick += OnRequestLimitTick;
                ctrl.RequestStockTick += OnRequestStockTick;

                ctrl.ForwardTrend += OnForwardTrend;
                ctrl.ForwardCandle += OnForwardCandle;
                ctrl.ForwardQuoteList += OnForwardQuoteList;
                ctrl.AddPortfolio += OnAddPortfolio;
                ctrl.RemovePortfolio += OnRemovePortfolio;
                ctrl.CheckPortfolio += OnCheckPortfolio;
            }
        }

        /// <summary>
        /// 发送分时图请求
        /// </summary>
        private void OnRequestTrend(string symbol)
        {
            // If a host handles the event, this control does not also call QuoteComm. Symbols
            // unknown to the cache are ignored silently.
            if (RequestTrend != null)
            {
                RequestTrend(symbol);
                return;
            }

            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                QuoteComm.Instance().GetTrendData(sec);
            }
        }

        /// <summary>
        /// 发送K线图请求
        /// </summary>
        private void OnRequestCandle(string symbol, int interval)
        {
            if (RequestCandle != null)
            {
                RequestCandle(symbol, interval);
                return;
            }

            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                // The fixed arguments 1200 and 0 are passed unchanged. The interval is narrowed to
                // ushort in an unchecked cast, so values outside 0..65535 wrap (e.g. -1 becomes
                // 65535).
                QuoteComm.Instance().GetCandleData(sec, 1200, (ushort) interval, 0);
            }
        }

        /// <summary>
        /// 发送实时行情请求
        /// </summary>
        private void OnRequestRealTime(string symbol)
        {
            if (RequestRealTime != null)
            {
                RequestRealTime(symbol);
                return;
            }

            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                QuoteComm.Instance().GetRealTimeData(sec);
            }
        }

        /// <summary>
        /// 发送明细请求
        /// </summary>
        private void OnRequestLimitTick(string symbol)
        {
            if (RequestLimitTick != null)
            {
                RequestLimitTick(symbol);
                return;
            }

            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                // The fixed count argument 500 is passed unchanged to GetLimitTick.
                QuoteComm.Instance().GetLimitTick(sec, 500);
            }
        }

        /// <summary>
        /// Same pattern as the other request handlers: a subscribed host wins, otherwise a
        /// stock-tick request is made for a security known to the cache.
        /// </summary>
        private void OnRequestStockTick(string symbol)
        {
            if (RequestStockTick != null)
            {
                RequestStockTick(symbol);
                return;
            }

            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                QuoteComm.Instance().GetStockTick(sec);
            }
        }

        /// <summary>
        /// 合约切换通知(注意：切换到分时图界面)
        /// </summary>
        public void OnForwardTrend(string symbol)
        {
            string code = "";
            // Contains matches ":sortlist" anywhere. Split keeps only the text before the first
            // colon, e.g. "ABC:sortlist" gives code "ABC", and the linked security list is kept
            // for F3/F4.
            if (symbol != null && symbol.Contains(":sortlist")) //带排序的合约,属于股票指数
            {
                string[] list = symbol.Split(':');
                code = list[0];
                ViewTrend.CodeSuffix = ":sortlist";
            }
            else
            {
                // A plain symbol resets the suffix and clears the linked list. A null symbol still
                // does both, then skips the view switch because code is null.
                code = symbol;
                ViewTrend.CodeSuffix = "";
                QuoteCacheInstance.Instance().ClearLinkedSecurityList();
            }

            if (code != null)
            {
                Security sec = QuoteCacheInstance.Instance().GetSecurity(code);
                if (sec != null)
                {
                    // 消息广播
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotNotice, code));

                    // Init must run before SetCurView, because SetCurView reads the view's
                    // security to build the "Trend-" broadcast. The broadcast is skipped when the
                    // security is null.
                    SetViewVisible(ViewTrend);
                    ViewTrend.Init(sec);
                    SetCurView(ViewTrend);
                }
            }
        }

        /// <summary>
        /// 合约切换通知(注意：切换到K线图界面)
        /// </summary>
        public void OnForwardCandle(string symbol, int interval = 16)
        {
            // Callers that omit the interval, such as the GotCandleRequest message case, get
            // interval 16.
            string code = "";
            if (symbol != null && symbol.Contains(":sortlist")) //带排序的合约,属于股票指数
            {
                string[] list = symbol.Split(':');
                code = list[0];
                ViewKLine.CodeSuffix = ":sortlist";
            }
            else
            {
                code = symbol;
                ViewKLine.CodeSuffix = "";
                QuoteCacheInstance.Instance().ClearLinkedSecurityList();
            }

            if (code != null)
            {
                Security sec = QuoteCacheInstance.Instance().GetSecurity(code);
                if (sec != null)
                {
                    // The drawing-tool key joins code and interval, e.g. "ABC" with interval 16
                    // gives "ABC:16". It is set before the view is initialised.
                    DrawingToolEngine.GetInstance().CurCode = code + ":" + interval;

                    // 消息广播
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotNotice, code));

                    SetViewVisible(ViewKLine);
                    ViewKLine.Init(sec, interval);
                    SetCurView(ViewKLine);
                }
            }
        }

        /// <summary>
        /// K线周期集切换通知
        /// </summary>
        private void OnForwardKCycle(string symbol)
        {
            // Expects "code-type-value", e.g. "ABC-1-30" sets CycleSetType 1 and CycleSetValue 30,
            // then opens "ABC" with interval 2. Fewer than three parts throws
            // IndexOutOfRangeException, and non-numeric parts throw FormatException.
            string[] list = symbol.Split('-');
            CycleSet.CycleSetType = short.Parse(list[1]);
            CycleSet.CycleSetValue = int.Parse(list[2]);

            // Type 0 maps to interval 1 and type 1 to interval 2. Any other type only stores the
            // cycle settings and leaves the view unchanged.
            if (CycleSet.CycleSetType == 0)
            {
                OnForwardCandle(list[0], 1);
            }
            else if (CycleSet.CycleSetType == 1)
            {
                OnForwardCandle(list[0], 2);
            }
        }

        /// <summary>
        /// 行情列表切换通知
        /// </summary>
        public void OnForwardQuoteList()
        {
            // Brings the quote list to the front of _viewList and broadcasts "QuoteList" as the
            // current view.
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
        }

        public void OnAddPortfolio(string symbol)
        {
            // The portfolio manager is updated even when the symbol is not in the cache. The quote
            // list is only updated when a Security is found.
            PortfolioManager.Instance().AddPortfolio(symbol);
            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                ViewQuoteGroup.AddPortfolioSecutiry(sec, true);
            }
        }

        public void OnRemovePortfolio(string symbol)
        {
            // Mirrors OnAddPortfolio: the manager always removes the symbol, and the list row is
            // only removed for a cached security.
            PortfolioManager.Instance().RemovePortfolio(symbol);
            Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
            if (sec != null)
            {
                ViewQuoteGroup.RemovePortfolioSecurity(sec);
            }
        }

        public bool OnCheckPortfolio(string symbol)
        {
            return PortfolioManager.Instance().CheckPortfolio(symbol);
        }

        /// <summary>
        /// 行情转发切换通知(注意：切换到指数界面)
        /// </summary>
        public void OnForwardIndex()
        {
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
            // The list is made visible and current before switching tabs, so the switch acts on
            // the displayed view.
            ViewQuoteGroup.SwitchToIndex();
        }

        /// <summary>
        /// 行情转发切换通知(注意：切换到股票界面)
        /// </summary>
        public void OnForwardSecurity()
        {
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
            ViewQuoteGroup.SwitchToSecurity();
        }

        /// <summary>
        /// 行情转发切换通知(注意：切换到期货期权界面)
        /// </summary>
        public void OnForwardSingleProduct()
        {
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
            ViewQuoteGroup.SwitchToSingleProduct();
        }

        /// <summary>
        /// 行情转发切换通知(注意：切换到自选品种界面)
        /// </summary>
        public void OnForwardPortfolio()
        {
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
            ViewQuoteGroup.SwitchToPortfolio();
        }

        /// <summary>
        /// 按照涨幅降序排序股票
        /// </summary>
        public void SortByIncrease()
        {
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
            ViewQuoteGroup.SwitchToSecurity();
            // Switches to the security list, then sorts by the "Quote_Increase" field in
            // descending order.
            ViewQuoteGroup.SortByField("Quote_Increase", QuoteList.Direction.Desc);
        }

        /// <summary>
        /// 按照涨幅降序排序单一期货期权
        /// </summary>
        public void SortByIncreaseSp()
        {
            SetViewVisible(ViewQuoteGroup);
            SetCurView(ViewQuoteGroup);
            ViewQuoteGroup.SwitchToSingleProduct();
            // Same as SortByIncrease but for the single-product list, using its own SortByFieldSp.
            ViewQuoteGroup.SortByFieldSp("Quote_Increase", QuoteList.Direction.Desc);
        }
        #endregion

        #region ctrl state change

        private void SetViewVisible(IQuoteView view)
        {
            // IsSubclassOf is false for QuoteViewBase itself and for non-QuoteViewBase views.
            // Those skip the visibility change but are still moved to the front of the list.
            if (view.GetType().IsSubclassOf(typeof (QuoteViewBase)))
            {
                QuoteViewBase ctrl = (QuoteViewBase) view;
                // When the view is already visible, the other views are not re-collapsed and focus
                // is not moved.
                if (!ctrl.IsVisible)
                {
                    SetAllHidenExcept(view);
                    ctrl.Visibility = Visibility.Visible;
                    ctrl.SetFocus();
                }
            }

            // Moving the view to index 0 keeps _viewList in most-recently-shown order. For
            // example, [Group, Trend, ...] showing Tick becomes [Tick, Group, Trend, ...].
            _viewList.Remove(view);
            _viewList.Insert(0, view);
        }

        private void SetViewHidden(IQuoteView view)
        {
            // The hidden view goes to the end, so index 0 becomes the view shown before it. For
            // example, hiding Tick in [Tick, Group, ...] reveals Group.
            _viewList.Remove(view);
            _viewList.Add(view);

            if (view.GetType().IsSubclassOf(typeof (QuoteViewBase)))
            {
                ((QuoteViewBase) view).Visibility = Visibility.Collapsed;
            }

            // Only the revealed view is made visible. The others were already collapsed when the
            // hidden view was shown.
            if (_viewList[0].GetType().IsSubclassOf(typeof (QuoteViewBase)))
            {
                ((QuoteViewBase) _viewList[0]).Visibility = Visibility.Visible;
            }

            // The revealed view is broadcast as current and asked to refresh, since it may have
            // missed updates while collapsed.
            SetCurView(_viewList[0]);
            _viewList[0].RefreshPage();
        }

        /// <summary>
        /// Collapses every QuoteViewBase in _viewList except the target. Views of other types are
        /// left untouched.
        /// </summary>
        private void SetAllHidenExcept(IQuoteView view)
        {
            foreach (IQuoteView ctrl in _viewList)
            {
                if (ctrl == view)
                {
                    continue;
                }

                if (ctrl.GetType().IsSubclassOf(typeof (QuoteViewBase)))
                {
                    ((QuoteViewBase) ctrl).Visibility = Visibility.Collapsed; 
                }
            } 
        }

        /// <summary>
        /// 设置当前显示行情控件
        /// </summary>
        private void SetCurView(IQuoteView view)
        {
            // The drawing-tool assistant is disabled for every view; only the KLineView branch
            // re-enables it.
            DrawingToolEngine.GetInstance().SetToolAssistantEnable(false);
            // Each branch reports the same current-view text on two channels: MessageCenter and
            // the Messenger. DoHandleMessage has no GotSetCurView case, so this control ignores
            // its own broadcast.
            if (view is QuoteGroup)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView,
                    "QuoteList"));
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "QuoteList"));
            }
            else if (view is TrendView)
            {
                Security sec = ((TrendView) view).GetSecurity();
                if (sec != null)
                {
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView,
                        "Trend-" + sec.Code));
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "Trend-" + sec.Code));
                }
            }
            else if (view is KLineView)
            {
                Security sec = ((KLineView) view).GetSecurity();
                if (sec != null)
                {
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView,
                        "Candle-" + sec.Code));
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "Candle-" + sec.Code));
                }
                DrawingToolEngine.GetInstance().SetToolAssistantEnable(true);
            }
            else if (view is TickView)
            {
                Security sec = ((TickView) view).GetSecurity();
                if (sec != null)
                {
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "Tick-" + sec.Code));
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "Tick-" + sec.Code));
                }
            }
            else if (view is PriceDistributeView)
            {
                Security sec = ((PriceDistributeView) view).GetSecurity();
                if (sec != null)
                {
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView,
                        "PriceDistribute-" + sec.Code));
                    Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView,
                        "PriceDistribute-" + sec.Code));
                }
            }
            else if (view is MultiChart)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "MultiChart"));
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "MultiChart"));
            }
            else if (view is MultiPeriodChart)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "MultiPeriodChart"));
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "MultiPeriodChart"));
            }
            else if (view is View.StageSort.StageRanking)
            {
                MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "StageRanking"));
                Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.GotSetCurView, "StageRanking"));
            }
        }

        #endregion

        #region handle ctrl message

        private void DoHandleMessage(CtrlMessage message)
        {
            // Each case casts message.Data to the type that message is expected to carry. A
            // different type throws InvalidCastException, and null data makes the SymbolField
            // cases throw NullReferenceException.
            switch (message.Type)
            {
                case MessageType.GotPortfolioAdd:
                case MessageType.AddPortfolio:
                    // A cast to string accepts null, which then reaches PortfolioManager and the
                    // cache lookup unchanged.
                    OnAddPortfolio((string) message.Data);
                    break;
                case MessageType.GotPortfolioRemove:
                case MessageType.RemovePortfolio:
                    OnRemovePortfolio((string) message.Data);
                    break;
                case MessageType.GotTrendRequest:
                case MessageType.FocusNewGPDM:
                case MessageType.ChangePortfolioStock:
                    OnForwardTrend(((SymbolField) message.Data).Symbol);
                    break;
                case MessageType.GotCandleRequest:
                    OnForwardCandle(((SymbolField) message.Data).Symbol);
                    break;
                case MessageType.GotTickRequest:
                case MessageType.ForwardTickData:
                case MessageType.KeepSymbolTrend:
                case MessageType.TransformView:
                case MessageType.QuoteTickStatisitc:
                    // Only securities found in the cache that are not indices open the tick view.
                    // Other symbols leave the current view as it is.
                    string symbol = ((SymbolField) message.Data).Symbol;
                    Security sec = QuoteCacheInstance.Instance().GetSecurity(symbol);
                    if (sec != null && !sec.IsIndex())
                    {
                        SetViewVisible(ViewTick);
                        ViewTick.SetFocus();
                        ViewTick.Init(sec);
                        SetCurView(ViewTick);
                    }
                    break;
                case MessageType.GotReturnQuote:
                case MessageType.ACTION_FORWARD_PAGEOLD:
                    // Hides the tick view and reveals the previously shown view, then refocuses
                    // every view.
                    SetViewHidden(ViewTick);
                    SetFocus();
                    break;
                case MessageType.GotIncreaseRequest:
                case MessageType.ComprehensiveRankingList:
                    SortByIncrease();
                    break;
                case MessageType.GotIncreaseRequestSp:
                case MessageType.SingleItemComprehensiveRankingList:
                    SortByIncreaseSp();
                    break;
                case MessageType.GotGenSortUpRequest:
                case MessageType.OfferComprehensiveRankingList:
                    // Every open GeneralSortWindow is closed first, so exactly one sort window is
                    // open afterwards.
                    int countUp = Application.Current.Windows.OfType<GeneralSortWindow>().Count();
                    if (countUp > 0)
                    {
                        foreach (GeneralSortWindow win in Application.Current.Windows.OfType<GeneralSortWindow>())
                        {
                            win.Close();
                        }
                    }

                    // The constructor flag differs between the up and down requests: false here,
                    // true in the next case.
                    var wSu = new GeneralSortWindow(false) { Owner = Application.Current.MainWindow };
                    wSu.Show();
                    break;
                case MessageType.GotGenSortDownRequest:
                case MessageType.SingleItemOfferComprehensiveRankingList:
                    int countDown = Application.Current.Windows.OfType<GeneralSortWindow>().Count();
                    if (countDown > 0)
                    {
                        foreach (GeneralSortWindow win in Application.Current.Windows.OfType<GeneralSortWindow>())
                        {
                            win.Close();
                        }
                    }

                    var wSd = new GeneralSortWindow(true) { Owner = Application.Current.MainWindow };
                    wSd.Show();
                    break;
                case MessageType.GotMultiQuoteRequest:
                    string code = "";
                    // Data is null when the request comes from Ctrl+M, and the whole quote list is
                    // then used.
                    if (message.Data != null)
                    {
                        code = ((SymbolField) message.Data).Symbol;
                    }

                    if (!string.IsNullOrEmpty(code))
                    {
                        Security security = QuoteCacheInstance.Instance().GetSecurity(code);
                        // The enumerator is taken from the quote list before the multi chart
                        // becomes current.
                        IEnumerator secEnumerator = ViewQuoteGroup.GetSecurityEnumerator(security);
                        SetViewVisible(ViewMultiChart);
                        SetCurView(ViewMultiChart);
                        ViewMultiChart.Init(secEnumerator, true);
                    }
                    else
                    {
                        IEnumerator secEnumerator = ViewQuoteGroup.GetSecurityEnumerator();
                        SetViewVisible(ViewMultiChart);
                        SetCurView(ViewMultiChart);
                        ViewMultiChart.Init(secEnumerator, true);
                    }

                    break;
                case MessageType.GotMultiPeriodQuoteRequest:
                case MessageType.ForwardMultiPeriodChart:
                case MessageType.OpenMultiCycle:
                    // Here SetCurView can precede Init because the MultiPeriodChart branch of
                    // SetCurView does not read the view's security.
                    SetViewVisible(ViewMultiPeriodChart);
                    SetCurView(ViewMultiPeriodChart);
                    Security multiPeriodSec = QuoteCacheInstance.Instance().GetSecurity(((SymbolField) message.Data).Symbol);
                    ViewMultiPeriodChart.Init(multiPeriodSec);
                    break;
                case MessageType.GotMultiPeriodQuoteReturnRequest:
                case MessageType.BackForward:
                    SetViewHidden(ViewMultiPeriodChart);
                    SetFocus();
                    break;
                case MessageType.GotHisTrendRequest:
                    // Reuses an open HistoryTrend window if there is one (the last one enumerated)
                    // and otherwise opens a new one; either way it is initialised with the new
                    // model.
                    int configCount = Application.Current.Windows.OfType<HistoryTrend>().Count();
                    HistoryTrend w = null;
                    if (configCount == 0)
                    {
                        w = new HistoryTrend { Owner = Application.Current.MainWindow };
                        w.Show();
                    }
                    else
                    {
                        foreach (HistoryTrend win in Application.Current.Windows.OfType<HistoryTrend>())
                        {
                            w = win;
                        }
                    }

                    if (w != null)
                    {
                        w.Init((HisTrendModel)message.Data);
                    }

                    break;
                case MessageType.GotHisKRequest:
                    // Data is unboxed as int, so the message must carry a boxed int.
                    ViewKLine.DoHistoryTrend((int)message.Data);
                    break;
                case MessageType.GotNotice:
                    // GotNotice is sent by OnForwardTrend and OnForwardCandle, so every open
                    // HistoryTrend window is told about the newly selected code.
                    foreach (HistoryTrend win in Application.Current.Windows.OfType<HistoryTrend>())
                    {
                        win.Check((string) message.Data);
                    }
                    break;
                case MessageType.GotPriceDistributionRequest:
                case MessageType.ForwardPriceDistribute:
                case MessageType.ACTION_FORWARD_PRICEDIST:
                case MessageType.KeepSymbolF9:
                case MessageType.GotoPriceDistribute:
                case MessageType.QuoteStatisticsPriceDistribute:
                    string symbol7 = ((SymbolField) message.Data).Symbol;
                    Security sec7 = QuoteCacheInstance.Instance().GetSecurity(symbol7);
                    // Same rule as the tick view: an unknown symbol or an index leaves the price
                    // distribution view closed.
                    if (sec7 != null && !sec7.IsIndex())
                    {
                        SetViewVisible(ViewPriceDistribute);
                        ViewPriceDistribute.SetFocus();
                        ViewPriceDistribute.Init(sec7);
                        SetCurView(ViewPriceDistribute);
                    }
                    break;
                case MessageType.GotReturnDistrubuteView:
                    SetViewHidden(ViewPriceDistribute);
                    SetFocus();
                    break;
                case MessageType.GotToolAssistantShow:
                    DrawingToolEngine.GetInstance().ShowToolAssistant();
                    break;
                case MessageType.GotCycleSet:
                case MessageType.CycleSet:
                    OnForwardKCycle(((SymbolField) message.Data).Symbol);
                    break;
                case MessageType.GotStageRankingShow: //显示阶段排名助手界面
                    // IsShow is set before the modal ShowDialog, so GotCandle routes candle data
                    // to the assistant while it is open.
                    StageRankingAssistant.GetInstance().Owner = Application.Current.MainWindow;
                    StageRankingAssistant.GetInstance().SetViewModel(StageRanking._viewModel);
                    StageRankingAssistant.IsShow = true;
                    StageRankingAssistant.GetInstance().ShowDialog();
                    break;
                case MessageType.GotStageRankingRequest:
                case MessageType.StageRankingAssistant_OK:
                    SetViewVisible(StageRanking);
                    StageRanking.SetFocus();
                    // Data must be a StageRankingAssistModel. Init runs before SetCurView.
                    StageRanking.Init((StageRankingAssistModel) message.Data);
                    SetCurView(StageRanking);
                    break;
                case MessageType.GotStageRankingReturnRequest:
                case MessageType.StageRankingBack:
                    SetViewHidden(StageRanking);
                    SetFocus();
                    break;
                case MessageType.GotTrendReturnRequest:
                case MessageType.PagePrev:
                    SetViewHidden(ViewTrend);
                    SetFocus();
                    break;
                case MessageType.GotKReturnRequest:
                    SetViewHidden(ViewKLine);
                    SetFocus();
                    break;
                case MessageType.GotSectionStatisticalSettingShow:
                case MessageType.HandleSectionStatistical:
                    // Opens the settings dialog only when none is open. ShowDialog blocks this
                    // handler until the user closes it.
                    int configCount1 = Application.Current.Windows.OfType<SectionStatisticalTrend>().Count();
                    if (configCount1 == 0)
                    {
                        var win = new SectionStatisticalTrend { Owner = Application.Current.MainWindow };
                        var model = (SectionStatisticalTrendViewModel) message.Data;
                        win.Init(model,true);
                        win.ShowDialog();
                    }

                    break;
                case MessageType.GotSectionStatisticalDisplayShow:
                    // Same single-instance rule for the candle statistics dialog, which receives
                    // its own view-model type.
                    int configCount2 = Application.Current.Windows.OfType<SectionStatisticalCandle>().Count();
                    if (configCount2 == 0)
                    {
                        var win = new SectionStatisticalCandle { Owner = Application.Current.MainWindow };

                        var model = (SectionStatisticalCandleViewModel) message.Data;
                        win.Init(model);
                        win.ShowDialog();
                    }

                    break;
            }
        }

        #endregion

        #region system message transmit

        /// <summary>
        /// 设置所有行情界面控件的焦点
        /// </summary>
        public void SetFocus()
        {
            // Calls SetFocus on each QuoteViewBase subclass in _viewList order; other view types
            // are skipped.
            foreach (IQuoteView view in _viewList)
            {
                if (view.GetType().IsSubclassOf(typeof (QuoteViewBase)))
                {
                    view.SetFocus();
                }
            }
        }

        /// <summary>
        /// 行情到达，更新缓存并遍历调用所有行情界面控件的同接口
        /// </summary>
        public void GotTick(Tick tick, bool isAutoPush)
        {
            // The tick is stored on its Security before the views run, so any view reading
            // CurrentTick sees the new value.
            string code = tick.Code;

            Security sec = QuoteCacheInstance.Instance().GetSecurity(code);
            if (sec != null)
            {
                sec.CurrentTick = tick;
            }

            foreach (IQuoteView view in _viewList)
            {
                view.GotTick(tick, isAutoPush);
            }

            // With MVVM Light's two-type Send, only registered recipients that are IQuoteView
            // instances receive the tick.
            Messenger.Default.Send<Tick, IQuoteView>(tick);
        }

        /// <summary>
        /// 逐笔到达，遍历调用所有行情界面控件的同接口
        /// </summary>
        public void GotSimpleTick(List<SimpleTick> list)
        {
            foreach (IQuoteView view in _viewList)
            {
                // Each view gets its own list copy, so one view changing its list does not affect
                // the others. The SimpleTick items themselves are shared.
                view.GotSimpleTick(new List<SimpleTick>(list));
            }
        }

        /// <summary>
        /// 分时图到达，遍历调用所有行情界面控件的同接口
        /// </summary>
        public void GotTrend(TrendList list)
        {
            foreach (IQuoteView view in _viewList)
            {
                // Unlike simple ticks, every view receives the same TrendList instance.
                view.GotTrend(list);
            }
        }

        /// <summary>
        /// K线图到达，遍历调用当前显示的行情界面控件的同接口
        /// </summary>
        public void GotCandle(AnsDayData list)
        {
            // While the assistant is flagged as shown, candles go only to it, and the hosted views
            // get none.
            if (StageRankingAssistant.IsShow)//阶段排名助手显示时优先处理
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Visibility is checked when the queued action runs, so candles arriving after
                    // the dialog has closed are dropped.
                    if (StageRankingAssistant.GetInstance().IsVisible)
                    {
                        StageRankingAssistant.GetInstance().GotCandle(list);
                    }
                });
            }
            else
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    foreach (IQuoteView view in _viewList)
                    {
                        QuoteViewBase qv = view as QuoteViewBase;
                        // Only visible QuoteViewBase views receive candles; collapsed views and
                        // other view types are skipped.
                        if (qv != null && qv.Visibility == Visibility.Visible)
                        {
                            view.GotCandle(list);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Part of IQuoteView; refreshing this container itself does nothing.
        /// </summary>
        public void RefreshPage()
        {
        }

        #endregion

        #region other

        /// <summary>
        /// 服务器初始化信息返回后初始化行情列表
        /// </summary>
        public void GotInitInfo()
        {
            // Init info may be raised off the UI thread, so the quote list is built through the
            // dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                ViewQuoteGroup.Init();
            });
        }

        /// <summary>
        /// 判断行情列表界面是否可见
        /// </summary>
        public bool IsVisibleViewQuote()
        {
            // This checks the Visibility property rather than IsVisible, so it is true whenever
            // the list is the selected view, even if an ancestor is hidden.
            return ViewQuoteGroup.Visibility == Visibility.Visible;
        }

        #endregion
    }
}
