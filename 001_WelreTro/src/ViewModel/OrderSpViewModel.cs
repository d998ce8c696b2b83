/*
 * Lets the user query cancellable orders and ordinary orders, and withdraw orders, through the
 * CoreComm singleton. Each withdrawal first asks for confirmation with a DialogMessage sent over
 * the MvvmLight Messenger. Query replies come back later through ResSpQueryCancelOrder and
 * ResSpQueryOrder, which rebuild CancelOrderCollection and OrderCollection as OrderSpModel rows on
 * the UI thread. A successful withdrawal reply in ResSpOrderWithdraw asks for both queries again,
 * so both tables refresh. The generic ResQueryCancelOrder, ResQueryOrder and ResOrderAction
 * overrides are empty and do not call base, so only the Sp handlers react.
 */
using System.Linq;
using System.Text;

using Tornenor.Base.Common;
using Tornenor.Base.Core;

using WelreTro.Core;
using WelreTro.ViewModel.Model;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;

using System.Windows;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// 深圳委托View模型
    /// </summary>
    public class OrderSpViewModel : OrderViewModel
    {
        #region 命令

        /// <summary>
        /// 可撤委托查询命令
        /// </summary>
        public System.Windows.Input.ICommand ReqQueryCancelOrder 
        {
            // Each read of the property builds a new RelayCommand. Executing it only sends the
            // request; the result arrives later in ResSpQueryCancelOrder, not as a return value.
            get { return new RelayCommand(() => CoreComm.Instance().ReqSpQueryCancelOrder("")); }
        }

        /// <summary>
        /// 传统委托查询命令
        /// </summary>
        public System.Windows.Input.ICommand ReqQueryOrder 
        {
            // The reply to this request is handled by ResSpQueryOrder, which replaces the contents
            // of OrderCollection.
            get { return new RelayCommand(() => CoreComm.Instance().ReqSpQueryOrder("")); }
        }

        /// <summary>
        /// 传统委托操作命令
        /// </summary>
        public System.Windows.Input.ICommand OrderAction 
        {
            // The command parameter is the bound OrderModel row, and a null parameter does
            // nothing, with no dialog and no request.
            get { return new RelayCommand<OrderModel>((orderModel) => 
            {
                if (orderModel != null)
                {
                    // The number is captured before the dialog is built, so the callback withdraws
                    // the same order whose number the message shows.
                    var entrustNo = orderModel.EntrustNo;
                    var msg = new DialogMessage(
                        "确定要撤销该委托吗？" + "\r\n" + "合同号：" + entrustNo, 
                        (result) => 
                        {
                            // Both OK and Yes count as confirmation; any other result, such as
                            // Cancel, sends no withdrawal.
                            if (result == MessageBoxResult.OK ||
                                result == MessageBoxResult.Yes)
                            {
                                // 撤销委托
                                CoreComm.Instance().ReqSpOrderWithdraw(entrustNo, "");
                            }
                        })
                    {
                        Caption = "警告",
                        Button = MessageBoxButton.OKCancel,
                        Icon = MessageBoxImage.Question
                    };

                    // The dialog is sent with this view model as the token, so only recipients
                    // registered under that token receive it and show the box.
                    Messenger.Default.Send(msg, this);                    
                }
            }); }
        }

        /// <summary>
        /// 可撤单委托界面委托操作命令
        /// </summary>
        public System.Windows.Input.ICommand ReqOrderActionInCancelOrder 
        {
            get { return new RelayCommand(() =>
            {
                // ToArray takes a snapshot of the selection, so the callback withdraws exactly the
                // rows listed in the message, even though ResSpQueryCancelOrder may clear and
                // refill the collection while the dialog is open.
                var selectedItems = CancelOrderCollection.Where(model => model.IsSelected).ToArray();
                if (selectedItems.Length > 0)
                {
                    // For display only: with selected numbers 101 and 102 this gives "101;102;",
                    // keeping the trailing separator.
                    var entrustNo = selectedItems.Aggregate(string.Empty, (s, model) => s + model.EntrustNo + ";");
                    var msg = new DialogMessage(
                        "确定要撤销以下委托吗？" + "\r\n" + "合同号：" + entrustNo, 
                        (result) =>
                        {
                            if (result == MessageBoxResult.OK ||
                                result == MessageBoxResult.Yes)
                            {
                                // 撤销委托
                                foreach (var model in selectedItems)
                                {
                                    // One withdrawal request is sent per selected row. Each
                                    // successful reply triggers both refresh queries in
                                    // ResSpOrderWithdraw, so three rows lead to three pairs of
                                    // queries.
                                    CoreComm.Instance().ReqSpOrderWithdraw(model.EntrustNo, "");
                                }                                
                            }
                        })
                    {
                        Caption = "警告",
                        Button = MessageBoxButton.OKCancel,
                        Icon = MessageBoxImage.Question
                    };

                    Messenger.Default.Send(msg, this);
                }
                else
                {
                    // With nothing selected, this sends a notice that has no callback, so closing
                    // it has no effect.
                    var msg = new DialogMessage("请选择要撤单的记录。", null)
                    {
                        Caption = CoreResource.GetString("提示"),
                        Button = MessageBoxButton.OK,
                        Icon = MessageBoxImage.Stop
                    };

                    Messenger.Default.Send(msg, this);
                }
            }); 
            }
        }

        /// <summary>
        /// 传统委托界面委托操作命令
        /// </summary>
        public System.Windows.Input.ICommand ReqOrderActionInOrder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // This follows the same flow as ReqOrderActionInCancelOrder, but it reads the
                    // selection from OrderCollection instead.
                    var selectedItems = OrderCollection.Where(model => model.IsSelected).ToArray();
                    if (selectedItems.Length > 0)
                    {
                        var entrustNo = selectedItems.Aggregate(string.Empty, (s, model) => s + model.EntrustNo + ";");
                        var msg = new DialogMessage(
                            "确定要撤销以下委托吗？" + "\r\n" + "合同号：" + entrustNo,
                            (result) =>
                            {
                                if (result == MessageBoxResult.OK ||
                                    result == MessageBoxResult.Yes)
                                {
                                    // 撤销委托
                                    foreach (var model in selectedItems)
                                    {
                                        CoreComm.Instance().ReqSpOrderWithdraw(model.EntrustNo, "");
                                    }
                                }
                            })
                        {
                            Caption = "警告",
                            Button = MessageBoxButton.OKCancel,
                            Icon = MessageBoxImage.Question
                        };

                        Messenger.Default.Send(msg, this);
                    }
                    else
                    {
                        var msg = new DialogMessage(
                            "请选择要撤单的记录。",
                            null)
                        {
                            Caption = CoreResource.GetString("提示"),
                            Button = MessageBoxButton.OK,
                            Icon = MessageBoxImage.Stop
                        };

                        Messenger.Default.Send(msg, this);
                    }
                });
            }
        }

        #endregion // 命令

        #region 方法

        /// <summary>
        /// 可撤委托查询结果
        /// </summary>
        public override void ResQueryCancelOrder(WfDataSet dataset)
        { }

        /// <summary>
        /// 传统委托查询结果
        /// </summary>
        public override void ResQueryOrder(WfDataSet dataset)
        { }

        /// <summary>
        /// 委托操作结果（撤单）
        /// </summary>
        public override void ResOrderAction(WfDataSet dataset)
        { }

        /// <summary>
        /// 深圳可撤委托查询结果
        /// </summary>
        public override void ResSpQueryCancelOrder(WfDataSet dataset)
        {
            // A ReturnCode of 0 means success. Any other value forwards ErrorInfo as a
            // NotificationMessage, sent without a token and without changing the table.
            if (dataset.ReturnCode == 0)
            {
                // The clear and each add are dispatched separately. CheckBeginInvokeOnUI runs them
                // at once on the UI thread, and otherwise queues them in call order, so the clear
                // still comes before the adds. The models themselves are built on the calling
                // thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() => this.CancelOrderCollection.Clear());
                dataset.Value.ForEach(dictionary =>
                {
                    var orderModel = new OrderSpModel(dictionary);
                    DispatcherHelper.CheckBeginInvokeOnUI(() => this.CancelOrderCollection.Add(orderModel));
                });
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        /// <summary>
        /// 深圳传统委托查询结果
        /// </summary>
        public override void ResSpQueryOrder(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                // Unlike the cancellable-order handler, the clear and the whole rebuild run as a
                // single UI-thread action, and the models are created on the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.OrderCollection.Clear();
                    dataset.Value.ForEach(dictionary =>
                    {
                        var orderModel = new OrderSpModel(dictionary);
                        this.OrderCollection.Add(orderModel);
                    });
                });
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        /// <summary>
        /// 深圳委托操作结果（撤单）
        /// </summary>
        public override void ResSpOrderWithdraw(WfDataSet dataset)
        {
            // On success both tables are requested again. Their replies land in
            // ResSpQueryCancelOrder and ResSpQueryOrder, which redraw the lists without the
            // withdrawn order once the server reports it.
            if (dataset.ReturnCode == 0)
            {
                // 刷新可撤委托表、传统委托表
                CoreComm.Instance().ReqSpQueryCancelOrder("");
                CoreComm.Instance().ReqSpQueryOrder("");
            }
            else
            {
                // On failure an error box shows ErrorInfo. It is sent without a token, unlike the
                // confirmation dialogs from the commands, so it reaches recipients registered
                // without one.
                var msg = new DialogMessage(dataset.ErrorInfo, null)
                {
                    Caption = CoreResource.GetString("出错"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                };

                Messenger.Default.Send(msg);
            }
        }

        #endregion // 方法
    }
}
