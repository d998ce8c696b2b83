/*
 * Builds and runs the application's main window, then routes control messages from the rest of the
 * program to the views and trade logic. The constructor runs in a fixed order: it loads config,
 * applies the theme, builds the XAML, binds the view model, registers for messages, creates the
 * notice and starts communication, reporting each stage through SendLoadingInfo. Messages arrive
 * on two channels, the MessageCenter handler and the MvvmLight Messenger. Both hop onto the UI
 * thread before a switch on the message type acts on the trade panel, order windows, account
 * caches and status bar. Logout and close paths keep CoreCache, ContainerTrade, the status bar and
 * CoreComm in step per fund account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interactivity;
using WelreTro.View;
using WelreTro.View.Info;
using WelreTro.View.Log;
using WelreTro.View.Order;
using WelreTro.View.OrderSp;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Base.Window;
using MahApps.Metro.Behaviours;
using WelreTro.Core;
using WelreTro.Properties;
using WelreTro.ViewModel;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;
using Tornenor.Expression.Controls;
using Tornenor.Expression;
using Tornenor.Quote.Core;
using MessageType = Tornenor.Base.Common.MessageType;
using Window = System.Windows.Window;
using ConnStatusField = Tornenor.Base.Common.ConnStatusField;
using Timer = System.Windows.Forms.Timer;
using WelreTro.View.Menu;

namespace WelreTro {
  /// <summary>
  /// MainWindow.xaml 的交互逻辑
  /// </summary>
  public partial class MainWindow : BorderlessWindow, IMessageHandler {
    
    #region Field
    /// <summary>
    /// Shared static lock around the settings upgrade and portfolio init, so two windows built at
    /// once cannot run them together.
    /// </summary>
    private static readonly object LoadLocked = new object();
    /// <summary>
    /// Status bar clock timer; a new ServerTime message replaces it so only one timer ticks at a
    /// time.
    /// </summary>
    private Timer _timer;
    private TopMenu _topMenu;
    /// <summary>
    /// Maps the first part of a view name (before the first '-') to the top-menu view name used by
    /// GotSetCurView; names not listed pass through unchanged.
    /// </summary>
    private static readonly Dictionary<string, string> TopMenuViews = new Dictionary<string, string> {
      { "QuoteList", "QuoteHome" }, { "Trend", "GraphicCandle" }, { "Candle", "GraphicTrend" },
      { "Tick", "GraphicOhlc" }, { "PriceDistribute", "GraphicLine" }
    };
    #endregion
    #region Constructor
    public MainWindow(DebugDelegate info) {
      try {
        // Subscribed first so the loading messages raised by InitConfig below already reach the
        // caller's delegate.
        SendLoadingInfo += info;
        InitConfig();
        InitResource();

        if (!String.IsNullOrEmpty(Settings.Default.ThemeName)) {
          // The theme is applied before InitializeComponent so the XAML resolves resources from
          // the chosen theme.
          CoreResource.SetTheme(Settings.Default.ThemeName);
        }

        InitializeComponent();
        // Each time the window turns visible it is brought to the foreground and given focus.
        IsVisibleChanged += (sender, args) => {
          if ((bool)args.NewValue) {
            Activate();
          }
        };

        ////设置Binding的Source
        var mwVM = new MainWindowViewModel();

        mwVM.Owner = this;
        // The trade panel starts hidden; DoCollapseTradePanel and CollapseTrade flip this flag
        // later.
        mwVM.ShowTrade = false;

        DataContext = mwVM;
        WindowState = WindowState.Maximized;
        ////绑定事件
        Closing += OnClosing;
        KeyDown += OnKeyDown;
        ////注册消息响应，传入当前窗口
        MessageCenter.Instance().RegisterHandler(this);
        Messenger.Default.Register<CtrlMessage>(this, MessageHandler);

        ////公告须在公共会话连接(发出 R_LOAD)之前建好, 才能收到应答
        new Notice();
        ////初始化逻辑
        InitLogic();
      }
      catch (Exception ex) {
        WfLogger.Error(ex);
        // The error is logged, then rethrown so the caller sees construction fail rather than
        // getting a half-built window.
        throw;
      }
    }
    #endregion

    #region Override Method
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();
      // `as` gives null when the template has no TopMenu part of that type; the SetTopMenu and
      // GotSetCurView cases call into this field.
      _topMenu = GetTemplateChild("TopMenu") as TopMenu;

      try {
        var borderless = new BorderlessWindowBehavior();
        Interaction.GetBehaviors(this).Add(borderless);
      }
      catch (Exception) {
        // On failure the window keeps running without the borderless behavior; only the log
        // records it.
        WfLogger.Error("borderless window behavior failed to load");
      }
    }
    #endregion

    #region IMessageHandler Members

    public void HandleMessage(CtrlMessage message) {
      // Runs the handler at once when already on the UI thread, otherwise queues it there, so
      // messages from network threads can touch WPF controls.
      DispatcherHelper.CheckBeginInvokeOnUI(() => DoHandleMessage(message));
    }
    #endregion

    #region Privte Method

    private void OnKeyDown(object sender, KeyEventArgs keyEventArgs) {
      switch (keyEventArgs.Key) {
        case Key.F12:
          ////交易区隐藏快捷键
          DoCollapseTradePanel();
          // Marked handled so F12 does not bubble further after toggling the trade panel.
          keyEventArgs.Handled = true;
          break;
       
      }
    }

    public event DebugDelegate SendLoadingInfo;

    ////初始化主题
    private void InitResource() {
      // Reading Instance makes the resource singleton initialize itself before the theme and
      // strings are used.
      var tmp = CoreResource.Instance;
    }

    ////初始化业务逻辑
    private void InitLogic() {

      LoadingInfo(CoreResource.GetString("msgConnectLimitMarket"));
      // Each pause blocks the constructing thread for 500 ms, so InitLogic alone takes at least
      // one second.
      Thread.Sleep(500);
      LoadingInfo(CoreResource.GetString("msgInitCoreMsgHandler"));
      InitCoreComm();
      Thread.Sleep(500);
      LoadingInfo(CoreResource.GetString("msgInitalization"));
    }

    private void InitConfig() {
      LoadingInfo(CoreResource.GetString("msgLoadConfig"));
      InitLocalConfig();
    }

    private void InitLocalConfig() {
      lock (LoadLocked) {
        // One flag on the base settings governs all four settings sets; after they are upgraded it
        // is cleared and saved, so later starts skip this block.
        if (Tornenor.Base.Properties.Settings.Default.UpgradeRequired) {
          Tornenor.Base.Properties.Settings.Default.Upgrade();
          Tornenor.Indicator.Properties.Settings.Default.Upgrade();
          Tornenor.Quote.Properties.Settings.Default.Upgrade();
          Settings.Default.Upgrade();
          Tornenor.Base.Properties.Settings.Default.UpgradeRequired = false;
          SavePropertySettings();
        }
      }
      lock (LoadLocked) {
        PortfolioManager.Instance().Init();
      }
    }

    private void InitCoreComm() {
      ////处理收到的行情
      QuoteComm.Instance().GotTick += GotTick;
      ////初始化核心网络通讯类
      CoreComm.Instance().Init();
    }

    private void GotTick(Tick tick, bool isAutoPush) {
      BarStatus.GotTick(tick, isAutoPush);
    }

    private void LoadingInfo(string msg) {
      // Null check so loading messages are dropped quietly when nobody subscribed.
      if (SendLoadingInfo != null)
        SendLoadingInfo(msg);
    }
    #endregion

    #region Event Response

    ////各类消息响应
    private void DoHandleMessage(CtrlMessage message) {
      switch (message.Type) {
        case MessageType.ShowMainWindow: {
          // Setting Topmost true and then false raises the window above others without leaving it
          // always on top.
          Topmost = true;
          WindowState = WindowState.Maximized;
          Focus();

          SetRestoreStyle();
          Topmost = false;
        }
          break;
        case MessageType.MaximizeTrade: {
          ////交易区最大化/最小化
          if (Math.Abs(TradePanel.Height.Value - TradePanel.MaxHeight) < 1) {
            TradePanel.Height = new GridLength(340);
          }
          else {
            TradePanel.Height = new GridLength(TradePanel.MaxHeight);
          }
        }
          break;
        case MessageType.Close: {
          Close();
        }
          break;
        case MessageType.CollapseTrade: {
          DoCollapseTradePanel();
        }
          break;
        case MessageType.CloseTrade: {
          ////提示是否要关闭交易系统
          var result = FXMessageManager.Instance().Show(CoreResource.GetString("msgPromptCloseConn"), CoreResource.GetString("msgPrompt"), MessageBoxButton.YesNo, MessageBoxImage.Question, Tornenor.Expression.MsgDirection.None, null);

          // Either Yes or OK counts as consent; any other result leaves the trade session
          // untouched.
          if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK) {
            foreach (var view in Application.Current.Windows.OfType<FlashOrderSp>()) {
              view.Close();
            }
            foreach (var view in Application.Current.Windows.OfType<FloatOrderSp>()) {
              view.Close();
            }
            // Each logged-in account is removed from the status bar, its trade container, the
            // account list and trade accept registration before the user data is cleared below.
            foreach (Dictionary<string, string> item in CoreCache.Instance().UserInfoList.Values) {
              var fundAcc = item[XConstants.FundAcc];
              ViewModelLocator.StatusBarStatic.RemoveAccount(fundAcc);
              ContainerTrade.RemoveTradeContainer(fundAcc);
              CoreCache.Instance().AccountList.Remove(fundAcc);
              CoreComm.Instance().UnRegisterTradeAcceptByUser(fundAcc);
            }
            ////清除所有用户数据
            CoreCache.Instance().ClearUserInfo();
            ////清空状态栏用户信息
            ViewModelLocator.StatusBarStatic.ResetUserCurrentStatus();
            ////关闭交易受理窗口
            CoreComm.Instance().ResetTradeAccept();
            ////收缩交易区
            CollapseTrade(true);
          }
          break;
        }
        case MessageType.CloseTradeNoPrompt: {
          // Same teardown as CloseTrade but without asking the user first.
          foreach (var view in Application.Current.Windows.OfType<FlashOrderSp>()) {
            view.Close();
          }
          foreach (var view in Application.Current.Windows.OfType<FloatOrderSp>()) {
            view.Close();
          }
          foreach (Dictionary<string, string> item in CoreCache.Instance().UserInfoList.Values) {
            var fundAcc = item[XConstants.FundAcc];
            ViewModelLocator.StatusBarStatic.RemoveAccount(fundAcc);
            ContainerTrade.RemoveTradeContainer(fundAcc);
            CoreCache.Instance().AccountList.Remove(fundAcc);
            CoreComm.Instance().UnRegisterTradeAcceptByUser(fundAcc);
          }
          ////清除所有用户数据
          CoreCache.Instance().ClearUserInfo();
          ////清空状态栏用户信息
          ViewModelLocator.StatusBarStatic.ResetUserCurrentStatus();
          ////关闭交易受理窗口
          CoreComm.Instance().ResetTradeAccept();
          ////收缩交易区
          CollapseTrade(true);
          break;
        }
        case MessageType.ConnStatusChange: {
          var status = (ConnStatusField)message.Data;
          BarStatus.SetConnStatus(status.ConnTypeValue, status.ConnStatusValue);
        }
          break;
        case MessageType.ForwardShareInfo:
        case MessageType.HandleF10:
        case MessageType.F10ContextMenuClicked:
        case MessageType.ACTION_QUOTE_F10:
        case MessageType.LeadToF10:
        case MessageType.LoadSideView: {
          // Data that is not a Security leaves RelatedSecurity null; the dialog is modal, so this
          // handler waits until it closes.
          ShareInfo shareInfo = new ShareInfo {
            Owner = Application.Current.MainWindow,
            RelatedSecurity = message.Data as Tornenor.Base.Common.Security
          };
          shareInfo.ShowDialog();

          break;
        }
        case MessageType.ForwardAbout: {
          About about = new About {
            Owner = Application.Current.MainWindow
          };
          about.ShowDialog();

          break;
        }
        case MessageType.ForwardTrend: {
          var sf = (SymbolField)message.Data;
          QuoteMain.OnForwardTrend(sf.Symbol);
          break;
        }
        case MessageType.ForwardIndex: {
          QuoteMain.OnForwardIndex();
          break;
        }
        case MessageType.ForwardSecurity: {
          QuoteMain.OnForwardSecurity();
          break;
        }
        case MessageType.ForwardSingleProduct: {
          QuoteMain.OnForwardSingleProduct();
          break;
        }
        case MessageType.ForwardPortfolio: {
          QuoteMain.OnForwardPortfolio();
          break;
        }
        case MessageType.QuickTrade: {
          ContainerTrade.QuickTrade((QuickTradeField)message.Data);
          break;
        }
        case MessageType.ShowMessage: {
          var showMsg = (String)message.Data;
          FXMessageManager.Instance().Show(showMsg, CoreResource.GetString("msgPrompt"), MessageBoxButton.OK, MessageBoxImage.Asterisk, Tornenor.Expression.MsgDirection.None, null);
          break;
        }
        case MessageType.ServerTime: {
          var sTime = (uint)message.Data;
          // The subtraction yields the local clock as seconds since 1970 (local 1970 is subtracted
          // from local now), and differ is server seconds minus that; e.g. server 1030 against
          // local 1000 gives 30, so the clock shows local time plus 30 seconds.
          long differ = sTime - (long)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalSeconds;
          if (_timer != null) {
            _timer.Stop();
            _timer = null;
          }
          _timer = new Timer();
          _timer.Interval = 1000;
          _timer.Tick += (sender1, e1) => {
            BarStatus.SetTime(DateTime.Now.AddSeconds(differ));
          };
          _timer.Start();
          break;
        }
        case MessageType.AddTradeContainer: {
          if (ContainerTrade.IsContainTradeContainer((String)message.Data) == false) {
            // Account type defaults to an empty string when the current user info lacks that key.
            var accountType = CoreCache.Instance().CurrentUserInfo.ContainsKey(XConstants.AccountType) ? CoreCache.Instance().CurrentUserInfo[XConstants.AccountType] : "";
            ContainerTrade.AddTradeContainer((String)message.Data, accountType, QuoteMain.IsVisibleViewQuote());
            ContainerTrade.SetCurTradeContainer((String)message.Data);
            var item = new AccountModel();
            item.AccountName = CoreCache.Instance().CurrentUserInfo[XConstants.Uid];
            item.AccountNum = CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc];
            item.AccountShow = CoreCache.Instance().CurrentUserInfo[XConstants.Uid] + "【" + CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc] + "】";
            // New accounts go to index 0 in both lists, so the latest login is first;
            // RemoveTradeLogin later picks AccountList[0] as the next current user.
            ViewModelLocator.StatusBarStatic.AccountDataList.Insert(0, item);
            CoreCache.Instance().AccountList.Insert(0, CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc]);
            ViewModelLocator.StatusBarStatic.ShowTrade = true;
          }
          else {
            // Already-open accounts only switch the current container; nothing is added twice.
            ContainerTrade.SetCurTradeContainer((String)message.Data);
          }

          break;
        }
        case MessageType.AddTradeLogin: {
          var login = new Login();
          login.Owner = this;
          login.ShowLogin();
        }
          break;
        case MessageType.RemoveTradeLogin: {
          var msg = CoreResource.GetString("msgEnsureCloseCurUserConn");
          ////提示是否要关闭交易系统
          var result = FXMessageManager.Instance().Show(msg, CoreResource.GetString("msgPrompt"), MessageBoxButton.YesNo, MessageBoxImage.Question, Tornenor.Expression.MsgDirection.None, null);

          if (result == MessageBoxResult.Yes || result == MessageBoxResult.OK) {
            // Only windows owned by the main window are checked, and only FloatOrder and
            // FloatOrderSp ones are closed.
            foreach (Window window in Application.Current.MainWindow.OwnedWindows) {
              if ((window is FloatOrder) || (window is FloatOrderSp))
                window.Close();
            }
            ////执行登出操作
            var userName = CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc];
            ViewModelLocator.StatusBarStatic.RemoveAccount(userName);
            // Clears just this account's data, unlike the no-argument ClearUserInfo in the
            // CloseTrade cases.
            CoreCache.Instance().ClearUserInfo(userName);
            ContainerTrade.RemoveTradeContainer(userName);
            CoreCache.Instance().AccountList.Remove(userName);
            CoreComm.Instance().UnRegisterTradeAcceptByUser(userName);
            if (!ContainerTrade.IsClearAll()) {
              // With containers left, the first remaining account becomes current, and the trade
              // panel stays open.
              var fundAcc = CoreCache.Instance().AccountList[0];
              CoreCache.Instance().SetCurUser(fundAcc);
              ContainerTrade.SetCurTradeContainer(fundAcc);
              ViewModelLocator.StatusBarStatic.UserCurrentStatus = CoreCache.Instance().CurrentUserInfo[XConstants.Uid] + "【" + CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc] + "】";
              ////收缩交易区
              CollapseTrade(false);
            }
            else {
              ////清空状态栏用户信息
              ViewModelLocator.StatusBarStatic.ResetUserCurrentStatus();
              ////关闭交易受理窗口
              CoreComm.Instance().ResetTradeAccept();
              ////收缩交易区
              CollapseTrade(true);
            }
          }
          break;
        }
        case MessageType.ChangeTradeAccount: {
          var fundAcc = (string)message.Data;
          // If the account cannot be made current, nothing else changes.
          if (!CoreCache.Instance().SetCurUser(fundAcc)) return;
          ContainerTrade.SetCurTradeContainer(fundAcc);
          ViewModelLocator.StatusBarStatic.UserCurrentStatus = CoreCache.Instance().CurrentUserInfo[XConstants.Uid] + "【" + CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc] + "】";
          ////收缩交易区
          CollapseTrade(false);
        }
          break;
        case MessageType.SetTopMenu: {
            _topMenu.SetMenu((string)message.Data);
        }
          break;
        case MessageType.GotSetCurView: {
          ////行情界面名换成顶部菜单的界面名, 如 "Trend-600000" 换成 "GraphicCandle-600000", 其分支禁用分时走势
          var items = ((string)message.Data).Split(new[] { '-' }, 2);
          string menuView;
          if (TopMenuViews.TryGetValue(items[0], out menuView)) {
            items[0] = menuView;
          }
          _topMenu.SetMenu(string.Join("-", items));
        }
          break;
      }
    }

    private void MessageHandler(CtrlMessage ctrlMessage) {
      DispatcherHelper.CheckBeginInvokeOnUI(() => DoMessageHandler(ctrlMessage));
    }

    private void DoMessageHandler(CtrlMessage ctrlMessage) {
      switch (ctrlMessage.Type) {
        case MessageType.FlashInput:
        case MessageType.FlashTrade: {
          // While trading is locked, flash order requests are ignored.
          if (CoreCache.Instance().IsTradeLocked) return;
          ////未登录时先打开登陆框
          if (!CoreCache.Instance().CurrentUserInfo.ContainsKey(XConstants.FundAcc)) {
            var login = new Login();
            login.Owner = this;
            // ShowDialog returns bool?; null or false means the login was cancelled, so no order
            // window opens.
            if (!(login.ShowDialog() ?? false)) {
              return;
            }
          }

          // Closes an existing flash window for the current account so each account has at most
          // one.
          foreach (var view in Application.Current.Windows.OfType<FlashOrderSp>()) {
            if (view.FundAccount == CoreCache.Instance().CurrentUserInfo[XConstants.FundAcc])
              view.Close();
          }
          var flashOrder = new FlashOrderSp((FlashTradeField)ctrlMessage.Data) {
            Owner = Application.Current.MainWindow
          };
          // Lets the modeless WPF window receive keyboard input when shown alongside Windows Forms
          // hosting.
          ElementHost.EnableModelessKeyboardInterop(flashOrder);
          flashOrder.Show();
          break;
        }
        case MessageType.NoPermissionForSp: {
          var views = Application.Current.Windows.OfType<FlashOrderSp>().ToArray();
          // With no flash order windows open, the no-permission prompt is not shown.
          if (!views.Any()) break;
          foreach (var view in views) {
            view.Close();
          }
          MessageBox.Show(this, "No permission.", "Prompt", MessageBoxButton.OK, MessageBoxImage.Asterisk);
          break;
        }
        case MessageType.LockTrade: {
          // Windows are hidden, not closed, so UnLockTrade can show the same instances again.
          foreach (var view in Application.Current.Windows.OfType<FlashOrderSp>()) {
            view.Hide();
          }
          foreach (var view in Application.Current.Windows.OfType<FloatOrderSp>()) {
            view.Hide();
          }
          ContainerTrade.SetLockViewShow(true);
          BarStatus.SetLockViewShow(true);
          break;
        }
        case MessageType.UnLockTrade: {
          foreach (var view in Application.Current.Windows.OfType<FlashOrderSp>()) {
            view.Show();
          }
          foreach (var view in Application.Current.Windows.OfType<FloatOrderSp>()) {
            view.Show();
          }
          ContainerTrade.SetLockViewShow(false);
          BarStatus.SetLockViewShow(false);
          break;
        }
      }
    }

    ////主要逻辑方法
    private void DoCollapseTradePanel() {
      ////如果交易区没打开过，则先打开登陆框，再打开交易区
      if (!CoreCache.Instance().CurrentUserInfo.ContainsKey(XConstants.FundAcc)) {
        // Without a logged-in fund account a login dialog comes first; cancelling it leaves the
        // panel as it was.
        var login = new Login();
        login.Owner = this;
        if (!(login.ShowDialog() ?? false)) {
          return;
        }
      }

      var data = DataContext as MainWindowViewModel;
      if (data != null) {
        data.ShowTrade = !data.ShowTrade;
      }
    }

    private void CollapseTrade(bool collapsed) {
      var data = DataContext as MainWindowViewModel;
      if (data != null) {
        // ShowTrade ends up as the opposite of collapsed.
        data.ShowTrade = collapsed ? false : true;
      }

      // Collapsing while locked sends UnLockTrade through the Messenger, which DoMessageHandler
      // handles by reshowing order windows and hiding the lock views.
      if (collapsed && CoreCache.Instance().IsTradeLocked) {
        Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.UnLockTrade, null));
      }
    }
    #endregion

    #region Physical Response

    ////检查关闭
    private bool ConfirmClose() {
      ////提示是否要关闭交易系统
      var result = FXMessageManager.Instance().Show(CoreResource.GetString("msgPromptExit"), CoreResource.GetString("msgPrompt"), MessageBoxButton.YesNo, MessageBoxImage.Question, Tornenor.Expression.MsgDirection.None, null);

      // Yes or OK confirms the exit; anything else cancels the close in OnClosing.
      return result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
    }

    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs) {
      if (ConfirmClose()) {
        // Settings are saved and notifications disposed only once the user confirms; otherwise
        // Cancel keeps the window open.
        SavePropertySettings();
        ViewNotify.Dispose();
      }
      else {
        cancelEventArgs.Cancel = true;
      }
    }

    private void SavePropertySettings() {
      try {
        Tornenor.Base.Properties.Settings.Default.Save();
        Tornenor.Indicator.Properties.Settings.Default.Save();
        Tornenor.Quote.Properties.Settings.Default.Save();
        Settings.Default.Save();
        PortfolioManager.Instance().SaveMarked();
      }
      catch (Exception ex) {
        // Save failures are logged as warnings and not rethrown, so closing goes on even if a
        // settings file cannot be written.
        WfLogger.Warn(ex);
      }
    }

    private void MainContainer_SizeChanged(object sender, SizeChangedEventArgs e) {
      ////设置交易区最大/小高度
      TradePanel.MaxHeight = MainContainer.ActualHeight - SplitterGrid.ActualHeight;
    }
    #endregion
  }
}
