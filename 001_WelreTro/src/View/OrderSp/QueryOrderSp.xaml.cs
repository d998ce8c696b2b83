/*
 * Runs a query panel that switches among four views (cancellable orders, orders, trades, and an
 * asset panel holding the position list) by toggling their visibility. Whichever view is visible
 * decides what refresh, cancel-order and export act on. Tab clicks send a fresh query straight
 * through CoreComm, while refresh runs the query commands of the bound view models. The
 * constructor subscribes to MVVM Light dialog and refresh messages, runs them on the UI thread,
 * and keeps the client id so refresh messages are dropped once another account is current. Exports
 * copy the visible list's items into DataTables and write .xls files through NpoiHelper.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using Tornenor.Base.API;
using Tornenor.Base.BaseCtrl;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Expression;
using WelreTro.Core;
using WelreTro.ViewModel;
using WelreTro.ViewModel.Model;
using TornenorControl;
using MessageBox = Tornenor.Expression.Controls.FXMessageManager;
using MsgBoxAnalog = System.Windows.MessageBox;

namespace WelreTro.View.OrderSp
{
    /// <summary>
    /// QueryOrderSp.xaml 的交互逻辑
    /// </summary>
    public partial class QueryOrderSp
    {
        #region 默认属性和命令

        /// <summary>
        /// Registered with a default of true through FrameworkPropertyMetadata, so the value stays
        /// true until a binding, style or caller sets it.
        /// </summary>
        public static readonly DependencyProperty NotFloatProperty =
            DependencyProperty.Register("NotFloat", typeof (bool), typeof (QueryOrderSp),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// The CLR wrapper must only call GetValue and SetValue, because WPF bindings and XAML set
        /// the dependency property directly and skip this accessor.
        /// </summary>
        public bool NotFloat
        {
            get { return (bool) GetValue(NotFloatProperty); }
            set { SetValue(NotFloatProperty, value); }
        }

        #endregion

        #region 构造方法和析构方法

        /// <summary>
        /// Builds the panel in its position/asset state, loads that data once, and wires message
        /// subscriptions that live as long as the Messenger keeps this recipient registered.
        /// </summary>
        public QueryOrderSp()
        {
            // Must run first, because every named control used below is created by the XAML
            // loader.
            InitializeComponent();
            //设置默认按钮选中
            buttonPosition.Marked = true;
            //设置listview显示
            listViewCancelOrder.Visibility = Visibility.Hidden;
            listViewOrder.Visibility = Visibility.Hidden;
            listViewTrade.Visibility = Visibility.Hidden;
            // Only the asset panel starts visible, matching the marked position button.
            // refresh_Click decides what to query from these visibilities, so they must be set
            // before the call below.
            AssetStackPanel.Visibility = Visibility.Visible;

            // With only AssetStackPanel visible, this call runs just the asset and position query
            // commands, so the first tab has data without a click.
            refresh_Click(null,null);

            //设置客户资金账户
            FundAccount = CoreCache.Instance().CurrentUserInfo["CLIENT_ID"];

            //订阅MVVM弹出框消息
            Messenger.Default.Register<DialogMessage>(this, listViewOrder.DataContext as OrderSpViewModel, dlgmsg =>
            {
                // The registration token is the order list's view model, so only dialog messages
                // sent with that token reach this handler. CheckBeginInvokeOnUI runs the action at
                // once when already on the dispatcher thread and queues it otherwise, so a message
                // sent from a worker thread can still show UI.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // GetWindow finds the window that hosts this control. When that is a
                    // FloatOrderSp, the box is shown with it as owner so it appears over the
                    // floating window; otherwise null is passed.
                    var fltWin = Window.GetWindow(this);
                    MessageBoxResult result;
                    if (fltWin is FloatOrderSp)
                    {
                        result = MessageBox.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon,
                            MsgDirection.None, fltWin);
                    }
                    else
                    {
                        result = MessageBox.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon,
                            MsgDirection.None, null);
                    }
                    // Hands the pressed button back to the sending view model, so that code can
                    // act on the user's answer.
                    dlgmsg.ProcessCallback(result);
                });
            });

            // Same pattern keyed on the position view model as token, but the result is discarded
            // and no callback runs, so these messages can only inform the user.
            Messenger.Default.Register<DialogMessage>(this, listViewPosition.DataContext as PositionSpViewModel, dlgmsg =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    var fltWin = Window.GetWindow(this);
                    if (fltWin is FloatOrderSp)
                    {
                        MessageBox.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon,
                            MsgDirection.None, fltWin);
                    }
                    else
                    {
                        MessageBox.Instance().Show(dlgmsg.Content, dlgmsg.Caption, dlgmsg.Button, dlgmsg.Icon,
                            MsgDirection.None, null);
                    }
                });
            });

            //订阅刷新消息
            Messenger.Default.Register<CtrlMessage>(this, message =>
            {

                // Only RefreshCurQuerySp triggers anything; every other CtrlMessage type passes
                // through this handler unused.
                if (message.Type == MessageType.RefreshCurQuerySp)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // FundAccount was captured in the constructor. If the current client id
                        // has changed since then, the refresh is skipped so this panel does not
                        // requery on behalf of another account.
                        if (FundAccount != CoreCache.Instance().CurrentUserInfo["CLIENT_ID"]) return;
                        // Passing null for sender and args works because refresh_Click reads
                        // neither of them.
                        refresh_Click(null, null);
                    });
                }
            });

        }

        #endregion

        #region 事件定义和激活方法

        ///////////////////////////////////////////////////////////
        //
        // 事件定义区
        //
        ///////////////////////////////////////////////////////////

        //单击代码事件(RoutedEvent)
        public static readonly RoutedEvent QuickTradeEvent =
            EventManager.RegisterRoutedEvent("QuickTrade", RoutingStrategy.Bubble, typeof (QuickTradeDelegate),
                typeof (QueryOrderSp));

        //事件定义
        public event QuickTradeDelegate QuickTrade
        {
            // Routing add and remove through AddHandler and RemoveHandler lets handlers on
            // ancestor elements catch the bubbling QuickTrade event as well as handlers on this
            // control.
            add { AddHandler(QuickTradeEvent, value); }
            remove { RemoveHandler(QuickTradeEvent, value); }
        }

        //事件激活
        private void RaiseQuickTradeEvent(QuickTradeField field)
        {
            // The panel is the event source, and Field carries the trade data taken from the
            // position view model.
            var args = new QuickTradeEventArgs(QuickTradeEvent, this) {Field = field};
            // Bubbles from this control up the element tree until a handler marks it handled.
            RaiseEvent(args);
        }

        #endregion

        #region 窗口事件

        /// <summary>
        /// Uses four independent if checks rather than else-if, so every visible view is requeried.
        /// Tab switching leaves exactly one visible. Each command is executed with a null
        /// parameter, and a DataContext of the wrong type is skipped silently.
        /// </summary>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            if (listViewCancelOrder.Visibility == Visibility.Visible)
            {
                var viewModel = listViewCancelOrder.DataContext as OrderSpViewModel;
                if (viewModel != null)
                {
                    viewModel.ReqQueryCancelOrder.Execute(null);
                }
            }
            if (listViewOrder.Visibility == Visibility.Visible)
            {
                var viewModel = listViewOrder.DataContext as OrderSpViewModel;
                if (viewModel != null)
                {
                    viewModel.ReqQueryOrder.Execute(null);
                }
            }
            if (listViewTrade.Visibility == Visibility.Visible)
            {
                var viewModel = listViewTrade.DataContext as TradeSpViewModel;
                if (viewModel != null)
                {
                    viewModel.ReqQueryTrade.Execute(null);
                }
            }
            // The asset panel also contains the position list, so this branch runs both the asset
            // query and the position query.
            if (AssetStackPanel.Visibility == Visibility.Visible)
            {
                var assetViewModel = AssetStackPanel.DataContext as AssetSpViewModel;
                if (assetViewModel != null)
                {
                    assetViewModel.ReqQueryAsset.Execute(null);
                }

                var positionViewModel = listViewPosition.DataContext as PositionSpViewModel;
                if (positionViewModel != null)
                {
                    positionViewModel.ReqQueryPosition.Execute(null);
                }
            }
        }

        /// <summary>
        /// Uses else-if, so at most one cancel command runs. The trade and position tabs have no
        /// branch here, which matches the action button being collapsed on those tabs.
        /// </summary>
        private void action_Click(object sender, RoutedEventArgs e)
        {
            if (listViewCancelOrder.Visibility == Visibility.Visible)
            {
                var viewModel = listViewCancelOrder.DataContext as OrderSpViewModel;
                if (viewModel != null)
                {
                    viewModel.ReqOrderActionInCancelOrder.Execute(null);
                }
            }
            else if (listViewOrder.Visibility == Visibility.Visible)
            {
                var viewModel = listViewOrder.DataContext as OrderSpViewModel;
                if (viewModel != null)
                {
                    viewModel.ReqOrderActionInOrder.Execute(null);
                }
            }
        }

        /// <summary>
        /// Identifies the tab by comparing the button's Content with localized resource strings, so
        /// the XAML button text must equal those resources exactly. Content that is not a string
        /// makes the cast throw, and unmatched text does nothing.
        /// </summary>
        private void Click(object sender, RoutedEventArgs e)
        {
            if (sender is UserButton)
            {
                var content = (string) ((UserButton) sender).Content;
                if (content == CoreResource.GetString("Require_Click_QueryOrder_Type_Action"))
                {
                    // Each branch sets all four Marked flags and all four view visibilities, which
                    // keeps exactly one tab marked and one view visible. refresh_Click,
                    // action_Click and OnExport depend on that.
                    buttonAction.Marked = true;
                    buttonOrder.Marked = false;
                    buttonTrade.Marked = false;
                    buttonPosition.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Visible;
                    listViewOrder.Visibility = Visibility.Hidden;
                    listViewTrade.Visibility = Visibility.Hidden;
                    AssetStackPanel.Visibility = Visibility.Hidden;
                    // The sumType selector only shows on the trade tab, and the action button only
                    // on the cancel-order and order tabs.
                    sumType.Visibility = Visibility.Collapsed;
                    action.Visibility = Visibility.Visible;
                    refresh.IsEnabled = true;
                    // Unlike refresh, switching tabs sends the query directly through CoreComm
                    // with an empty string argument rather than through the view model command.
                    CoreComm.Instance().ReqSpQueryCancelOrder(string.Empty);
                }
                else if (content == CoreResource.GetString("Require_Click_QueryOrder_Type_Order"))
                {
                    buttonAction.Marked = false;
                    buttonOrder.Marked = true;
                    buttonTrade.Marked = false;
                    buttonPosition.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Hidden;
                    listViewOrder.Visibility = Visibility.Visible;
                    listViewTrade.Visibility = Visibility.Hidden;
                    AssetStackPanel.Visibility = Visibility.Hidden;
                    sumType.Visibility = Visibility.Collapsed;
                    action.Visibility = Visibility.Visible;
                    refresh.IsEnabled = true;
                    CoreComm.Instance().ReqSpQueryOrder(string.Empty);
                }
                else if (content == CoreResource.GetString("Require_Click_QueryOrder_Type_Trade"))
                {
                    buttonAction.Marked = false;
                    buttonOrder.Marked = false;
                    buttonTrade.Marked = true;
                    buttonPosition.Marked = false;
                    listViewCancelOrder.Visibility = Visibility.Hidden;
                    listViewOrder.Visibility = Visibility.Hidden;
                    listViewTrade.Visibility = Visibility.Visible;
                    AssetStackPanel.Visibility = Visibility.Hidden;
                    // Trades are the only tab that shows sumType, whose selection is forwarded to
                    // the trade view model by SumType_OnSelectionChanged.
                    sumType.Visibility = Visibility.Visible;
                    action.Visibility = Visibility.Collapsed;
                    refresh.IsEnabled = true;
                    CoreComm.Instance().ReqSpQueryTrade(string.Empty);
                }
                else if (content == CoreResource.GetString("Require_Click_QueryOrder_Type_Position"))
                {
                    buttonAction.Marked = false;
                    buttonOrder.Marked = false;
                    buttonTrade.Marked = false;
                    buttonPosition.Marked = true;
                    listViewCancelOrder.Visibility = Visibility.Hidden;
                    listViewOrder.Visibility = Visibility.Hidden;
                    listViewTrade.Visibility = Visibility.Hidden;
                    AssetStackPanel.Visibility = Visibility.Visible;
                    sumType.Visibility = Visibility.Collapsed;
                    action.Visibility = Visibility.Collapsed;
                    refresh.IsEnabled = true;
                    // The position tab fires two requests: the asset query, then the position
                    // query, which also passes UniqueId.
                    CoreComm.Instance().ReqSpQueryAsset(string.Empty);
                    CoreComm.Instance().ReqSpQueryPosition(string.Empty, UniqueId);
                }
            }
        }

        /// <summary>
        /// The close, minimize and maximize buttons only post a CtrlMessage to MessageCenter. The
        /// window change itself is done by whatever handles CloseTrade, CollapseTrade or
        /// MaximizeTrade.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                MessageType.CloseTrade));
        }

        private void buttonMinimize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                MessageType.CollapseTrade));
        }

        private void buttonMaximize_Click(object sender, RoutedEventArgs e)
        {
            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                MessageType.MaximizeTrade));
        }

        /// <summary>
        /// Acts only while the position list is visible. A null result from GetQuickBuyMessage
        /// raises nothing; otherwise its Data must be a QuickTradeField or the cast throws, and the
        /// field is bubbled as QuickTrade.
        /// </summary>
        private void MenuItem_Buy_Click(object sender, RoutedEventArgs e)
        {
            if (listViewPosition.Visibility == Visibility.Visible)
            {
                var viewModel = listViewPosition.DataContext as PositionViewModel;
                if (viewModel != null)
                {
                    var ret = viewModel.GetQuickBuyMessage();
                    if (null != ret)
                    {
                        RaiseQuickTradeEvent((QuickTradeField) ret.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the buy handler, using GetQuickSellMessage to build the sell-side
        /// QuickTradeField.
        /// </summary>
        private void MenuItem_Sell_Click(object sender, RoutedEventArgs e)
        {
            if (listViewPosition.Visibility == Visibility.Visible)
            {
                var viewModel = listViewPosition.DataContext as PositionViewModel;
                if (viewModel != null)
                {
                    var ret = viewModel.GetQuickSellMessage();
                    if (null != ret)
                    {
                        RaiseQuickTradeEvent((QuickTradeField) ret.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the views in a fixed order and returns after the first visible one, so a single
        /// click exports only one view.
        /// </summary>
        private void OnExport(object sender, RoutedEventArgs e)
        {
            if (listViewCancelOrder.Visibility == Visibility.Visible)
            {
                OnExportwCancelOrder();
                return;
            }

            if (listViewOrder.Visibility == Visibility.Visible)
            {
                OnExportwOrder();
                return;
            }
            if (listViewTrade.Visibility == Visibility.Visible)
            {
                OnExportwTrade();
                return;
            }
            if (AssetStackPanel.Visibility == Visibility.Visible)
            {
                OnExportwAsset();
                return;
            }
            
        }

        /// <summary>
        /// Exports the cancellable-order list as one sheet. The eleven column names are matched by
        /// position to the values added in each row.
        /// </summary>
        private void OnExportwCancelOrder()
        {
            string[] columns =
            {
                "证券代码","证券名称","委托方向","委托数量","委托价格",
                "成交数量","成交价格","委托状态","委托属性",
                "委托时间","委托编号"
            };
            //获取本地保存文件的路径
            var sfd = new SaveFileDialog
            {
                FileName = "委托撤单查询",//默认文件名
                DefaultExt = ".xls", //默认扩展名
                Filter = @"Excel files (*.xls)|*.xls|All files (*.*)|*.*"
            };
            // ShowDialog returns a nullable bool. Cancelling gives false and closing gives null,
            // and either way the method returns without writing a file.
            var result = sfd.ShowDialog();
            if (result != true && result != true) return;
            string path = sfd.FileName;
            //创建DataSet
            var ds = new DataSet("DataSet");
            //创建表格
            var dt = new DataTable("Table1");
            //创建列
            for (int i = 0; i < columns.Length; i++)
            {
                dt.Columns.Add(columns[i]);
                // Indices 3 to 6 hold EntrustAmount, EntrustPrice, BusinessAmount and
                // BusinessPrice in the row order below. They are typed double so the workbook gets
                // numbers, and DataTable converts each value on Rows.Add, throwing if a value
                // cannot become a double.
                if (i == 3 || i == 4 || i == 5 || i == 6)
                {
                    dt.Columns[i].DataType = typeof (double);
                }
            }
            //创建行
            foreach (var data in listViewCancelOrder.Items)
            {
                // A hard cast: every item in the list must be an OrderSpModel, or the export stops
                // with an InvalidCastException.
                var v = (OrderSpModel) data;
                // The argument order must match the columns array. Eleven values go in, the same
                // count as the header names.
                dt.Rows.Add(v.Symbol, v.Name, v.EntrustBs, v.EntrustAmount, v.EntrustPrice,
                    v.BusinessAmount, v.BusinessPrice, v.EntrustStatus, v.EntrustProp,
                    v.EntrustTime, v.EntrustNo);
            }
            ds.Tables.Add(dt);
            //导出
            var npoiHelper = new NpoiHelper();
            // CreateExcel2003 reports success as a bool; the second argument names the sheet.
            var ret = npoiHelper.CreateExcel2003(path, "委托撤单查询", ds);
            if (ret)
            {
                // The success message includes the chosen path so the user can find the file.
                MsgBoxAnalog.Show(
                    "保存成功!"+ path+"数据成功保存到\n" ,
                    "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // Any false result from the helper gets this message, which asks the user to check
                // that the directory exists and that the file is not open.
                MsgBoxAnalog.Show(
                    "保存失败，请检查文件目录是否存在或文件是否已被打开，然后重新保存",
                    "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Same steps as the cancellable-order export, but reads listViewOrder and uses its own
        /// default file name and sheet name.
        /// </summary>
        private void OnExportwOrder()
        {
            string[] columns =
            {
                "证券代码","证券名称","委托方向","委托数量","委托价格",
                "成交数量","成交价格","委托状态","委托属性",
                "委托时间","委托编号"
            };
            //获取本地保存文件的路径
            var sfd = new SaveFileDialog
            {
                FileName = "委托查询",//默认文件名
                DefaultExt = ".xls", //默认扩展名
                Filter = @"Excel files (*.xls)|*.xls|All files (*.*)|*.*"
            };
            var result = sfd.ShowDialog();
            if (result != true && result != true) return;
            string path = sfd.FileName;
            //创建DataSet
            var ds = new DataSet("DataSet");
            //创建表格
            var dt = new DataTable("Table1");
            //创建列
            for (int i = 0; i < columns.Length; i++)
            {
                dt.Columns.Add(columns[i]);
                // The same four indices, 3 to 6, become double columns as in the cancellable-order
                // export, because both read OrderSpModel with the same layout.
                if (i == 3 || i == 4 || i == 5 || i == 6)
                {
                    dt.Columns[i].DataType = typeof (double);
                }
            }
            //创建行
            foreach (var data in listViewOrder.Items)
            {
                var v = (OrderSpModel) data;
                dt.Rows.Add(v.Symbol, v.Name, v.EntrustBs, v.EntrustAmount, v.EntrustPrice,
                    v.BusinessAmount, v.BusinessPrice, v.EntrustStatus, v.EntrustProp,
                    v.EntrustTime, v.EntrustNo);
            }
            ds.Tables.Add(dt);
            //导出
            var npoiHelper = new NpoiHelper();
            var ret = npoiHelper.CreateExcel2003(path, "委托查询", ds);
            if (ret)
            {
                MsgBoxAnalog.Show(
                  "保存成功!"+ path+"数据成功保存到\n" ,
                    "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MsgBoxAnalog.Show(
                "保存失败，请检查文件目录是否存在或文件是否已被打开，然后重新保存",
                    "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Exports the trade list. Its nine columns differ from the order exports: the filled
        /// amount is included and there is no order status.
        /// </summary>
        private void OnExportwTrade()
        {
            string[] columns =
            {
                "证券代码","证券名称","委托方向","成交数量","成交价格",
                "成交金额","委托属性",
                "成交时间","成交编号"
            };
            //获取本地保存文件的路径
            var sfd = new SaveFileDialog
            {
                FileName = "成交查询",//默认文件名
                DefaultExt = ".xls", //默认扩展名
                Filter = @"Excel files (*.xls)|*.xls|All files (*.*)|*.*"
            };
            var result = sfd.ShowDialog();
            if (result != true && result != true) return;
            string path = sfd.FileName;
            //创建DataSet
            var ds = new DataSet("DataSet");
            //创建表格
            var dt = new DataTable("Table1");
            //创建列
            for (int i = 0; i < columns.Length; i++)
            {
                dt.Columns.Add(columns[i]);
                // Indices 3 to 5 map to BusinessAmount, BusinessPrice and BusinessBalance below.
                // The remaining columns, including the times and numbers, stay string.
                if (i == 3 || i == 4 || i == 5)
                {
                    dt.Columns[i].DataType = typeof (double);
                }
            }
            //创建行
            foreach (var data in listViewTrade.Items)
            {
                // Every trade item must be a TradeSpModel for this cast to succeed.
                var v = (TradeSpModel) data;
                dt.Rows.Add(v.Symbol, v.Name, v.EntrustBs, v.BusinessAmount, v.BusinessPrice,
                    v.BusinessBalance, v.EntrustProp,
                    v.BusinessTime, v.BusinessNo);
            }
            ds.Tables.Add(dt);
            //导出
            var npoiHelper = new NpoiHelper();
            var ret = npoiHelper.CreateExcel2003(path, "成交查询", ds);
            if (ret)
            {
                MsgBoxAnalog.Show(
                    "保存成功!"+ path+"数据成功保存到\n" ,
                    "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                MsgBoxAnalog.Show(
                   "保存失败，请检查文件目录是否存在或文件是否已被打开，然后重新保存",
                    "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes two tables into one workbook: the asset summary from the view model's
        /// AssetCollection and the position rows from listViewPosition.
        /// </summary>
        private void OnExportwAsset()
        {
            // The foreach below dereferences this, so the asset panel's DataContext must be an
            // AssetSpViewModel when export runs.
            var assetViewModel = AssetStackPanel.DataContext as AssetSpViewModel;
            string[] columns =
            {
                "当前余额","可用余额","可取余额","资产余额","最新市值","冻结金额"
            };

            string[] columns2 =
            {
                "证券代码","证券名称","当前数量","可卖数量",
                "冻结数量","成本价","最新价","最新市值","浮动盈亏","盈亏比例"
            };
            //获取本地保存文件的路径
            var sfd = new SaveFileDialog
            {
                FileName = "列表数据",//默认文件名
                DefaultExt = ".xls", //默认扩展名
                Filter = @"Excel files (*.xls)|*.xls|All files (*.*)|*.*"
            };
            var result = sfd.ShowDialog();
            // Slot 0 receives the asset table and slot 1 the position table, and ExportMoreSheet
            // gets them in that order.
            DataTable[] data=new DataTable[2];
            // Unlike the other exports, the whole body sits inside the confirmed-dialog check
            // instead of returning early.
            if (result == true || result == true)
            {
                string path = sfd.FileName;
                //创建资金DataTable
                var dt_asset = new DataTable("资金查询");
                //创建列
                for (int i = 0; i < columns.Length; i++)
                {
                    dt_asset.Columns.Add(columns[i]);
                    // All six asset columns are balances or values, so each one is typed double.
                    dt_asset.Columns[i].DataType = typeof(double);
                }
                //创建行
                foreach (AssetModel w in assetViewModel.AssetCollection)
                {
                    // Each AssetModel becomes one row, with its six balances in the same order as
                    // the columns array.
                    dt_asset.Rows.Add(w.CurrentBalance, w.EnableBalance, w.FetchBalance, w.AssetBalance, w.MarketValue,
                        w.FrozenBalance);
                }
                data[0] = dt_asset;

                //创建持仓DataTable
                var dt_position = new DataTable("持仓查询");
                
                //创建列
                for (int i = 0; i < columns2.Length; i++)
                {
                    dt_position.Columns.Add(columns2[i]);
                    // Indices 2 to 8 (CurrentAmount through IncomeBalance) are double. Symbol,
                    // name and IncomePercent at index 9 stay string.
                    if (i == 2 || i == 3 || i == 4 || i == 5 || i == 6 || i == 7 || i == 8)
                    {
                        dt_position.Columns[i].DataType = typeof(double);
                    }
                }
                //创建行
                foreach (var data2 in listViewPosition.Items)
                {
                    // Each position item must be a PositionSpModel for this cast to succeed.
                    var v = (PositionSpModel)data2;
                    dt_position.Rows.Add(v.Symbol, v.Name, v.CurrentAmount, v.EnableAmount, v.FrozenAmount,
                        v.CostPrice,
                        v.LastPrice, v.MarketValue, v.IncomeBalance, v.IncomePercent);
                }
                data[1] = dt_position;
                //导出
                var npoiHelper = new NpoiHelper();
                // Writes both tables to the chosen path in one call and returns whether it
                // succeeded.
                var ret = npoiHelper.ExportMoreSheet(data, path);
                if (ret)
                {
                    MsgBoxAnalog.Show(
                        "保存成功!"+ path+"数据成功保存到\n" ,
                        "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MsgBoxAnalog.Show(
                        "保存失败，请检查文件目录是否存在或文件是否已被打开，然后重新保存",
                      "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Whichever list raised the event, the selected row's Symbol is wrapped in a SymbolField
        /// and sent as ForwardTrend through MessageCenter. A cleared selection gives a null item
        /// and sends nothing.
        /// </summary>
        private void ListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == listViewCancelOrder)
            {
                var m = listViewCancelOrder.SelectedItem as OrderSpModel;
                if (null != m)
                {
                    var field = new SymbolField
                    {
                        Symbol = m.Symbol
                    };
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                        MessageType.ForwardTrend, field));
                }
            }
            else if (sender == listViewOrder)
            {
                var m = listViewOrder.SelectedItem as OrderSpModel;
                if (null != m)
                {
                    var field = new SymbolField
                    {
                        Symbol = m.Symbol
                    };
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                        MessageType.ForwardTrend, field));
                }
            }
            else if (sender == listViewTrade)
            {
                var m = listViewTrade.SelectedItem as TradeSpModel;
                if (null != m)
                {
                    var field = new SymbolField
                    {
                        Symbol = m.Symbol
                    };
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                        MessageType.ForwardTrend, field));
                }
            }
            else if (sender == listViewPosition)
            {
                var m = listViewPosition.SelectedItem as PositionSpModel;
                if (null != m)
                {
                    var field = new SymbolField
                    {
                        Symbol = m.Symbol
                    };
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(
                        MessageType.ForwardTrend, field));
                }
            }
            
        }

        /// <summary>
        /// The null check covers the event firing while InitializeComponent is still building the
        /// tree, when listViewTrade may not be assigned yet. After that, the combo's index is
        /// passed to the trade view model's OnTypeSelectIndex.
        /// </summary>
        private void SumType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listViewTrade != null)
            {
                var viewModel = listViewTrade.DataContext as TradeSpViewModel;
                if (viewModel != null)
                {
                    viewModel.OnTypeSelectIndex(sumType.SelectedIndex);
                }
            }
        }

        #endregion

        
    }
}
