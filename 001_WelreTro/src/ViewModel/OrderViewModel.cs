/*
 * Backs two order lists in a WPF view, the current orders and the cancellable orders, each wrapped
 * in a ListCollectionView for binding. Commands send query and cancel requests through the
 * CoreComm singleton. Cancel requests first ask the user via DialogMessage objects sent on the
 * MvvmLight Messenger, and the request goes out only when the dialog callback reports OK or Yes.
 * The Res overrides receive reply datasets and rebuild the lists on the UI thread. A successful
 * cancel triggers both queries again, so both lists refresh through those same handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Core;
using Tornenor.Base.Common;

using WelreTro.Core;
using WelreTro.Resource;
using WelreTro.ViewModel.Model;
using WelreTro.ViewModel.Base;


namespace WelreTro.ViewModel
{
    public class OrderViewModel : CommonViewModel
    {
        protected readonly object _locker;
        public OrderViewModel()
            : base()
        {
            _locker = new object();
            _cancelOrderCollection = new ObservableCollection<OrderModel>();
            _orderCollection = new ObservableCollection<OrderModel>();
            // Each view wraps the collection instance created just above, so the views must be
            // built after the collections exist.
            OrderCollectionView = new ListCollectionView(OrderCollection);
            CancelOrderCollectionView = new ListCollectionView(CancelOrderCollection);
        }

        #region properties
        private ObservableCollection<OrderModel> _cancelOrderCollection;
        public ObservableCollection<OrderModel> CancelOrderCollection
        {
            get { return _cancelOrderCollection; }
            set
            {
                _cancelOrderCollection = value;
                this.RaisePropertyChanged("CancelOrderCollection");
            }
        }

        private ObservableCollection<OrderModel> _orderCollection;
        public ObservableCollection<OrderModel> OrderCollection
        {
            get { return _orderCollection; }
            set
            {
                _orderCollection = value;
                this.RaisePropertyChanged("OrderCollection");
            }
        }

        private ListCollectionView _orderCollectionView;
        public ListCollectionView OrderCollectionView
        {
            get { return _orderCollectionView; }
            set
            {
                _orderCollectionView = value;
                this.RaisePropertyChanged("OrderCollectionView");
            }
        }

        private ListCollectionView _cancelOrderCollectionView;
        public ListCollectionView CancelOrderCollectionView
        {
            get { return _cancelOrderCollectionView; }
            set
            {
                _cancelOrderCollectionView = value;
                this.RaisePropertyChanged("CancelOrderCollectionView");
            }
        }
        #endregion

        #region method

        #region Req

        /// <summary>
        /// The getter builds a new RelayCommand on every access. The empty string passed to the
        /// query matches every other request call in this class.
        /// </summary>
        public ICommand ReqQueryCancelOrder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CoreComm.Instance().ReqQueryCancelOrder("");
                });
            }
        }

        public ICommand ReqQueryOrder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CoreComm.Instance().ReqQueryOrder("");
                });
            }
        }

        public ICommand ReqOrderActionInCancelOrder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // ToArray takes a snapshot of the current selection. The dialog callback
                    // therefore works on the items that were selected when the command ran, even
                    // if the selection changes while the dialog is open.
                    var selectedItems = CancelOrderCollection.Where(model => model.IsSelected).ToArray();
                    if (selectedItems.Length > 0)
                    {
                        // Joins the entrust numbers, each followed by a comma. For example,
                        // entrust numbers 101 and 102 give "101,102,", including the trailing
                        // comma.
                        var tempString = selectedItems.Aggregate(string.Empty, (s, model) => s + model.EntrustNo + ",");
                        var contentString = StringResource.INQUIRY_MSG + tempString;
                        var message = new DialogMessage(contentString, result =>
                        {
                            // The callback runs only when the dialog's recipient invokes it. Any
                            // result other than OK or Yes, such as Cancel, sends nothing.
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                            {
                                foreach (var model in selectedItems)
                                {
                                    // Sends one cancel request per selected order. Each reply
                                    // arrives separately through ResOrderAction, and each
                                    // successful reply re-queries both lists.
                                    CoreComm.Instance().ReqOrderAction(model.EntrustNo, "");
                                }
                            }
                        });
                        message.Caption = StringResource.INQUIRY_CAPTION;
                        message.Button = MessageBoxButton.OKCancel;
                        message.Icon = MessageBoxImage.Question;
                        // Passing this as the token means only recipients registered with this
                        // view model as their token receive the dialog.
                        Messenger.Default.Send(message, this);
                    }
                    else
                    {
                        // A null callback makes this a plain notice with nothing to confirm. The
                        // caption goes through CoreResource.GetString here, while the question
                        // dialogs use the resource string directly.
                        var message = new DialogMessage(StringResource.EMPTY_SELECT_MSG, null);
                        message.Caption = Tornenor.Base.Core.CoreResource.GetString(StringResource.WARNING_CAPTION);
                        message.Button = MessageBoxButton.OK;
                        message.Icon = MessageBoxImage.Error;
                        Messenger.Default.Send(message, this);
                    }
                });
            }
        }

        public ICommand ReqOrderActionInOrder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same flow as ReqOrderActionInCancelOrder, but it reads the selection from
                    // the current order list instead of the cancellable list.
                    var selectedItems = OrderCollection.Where(model => model.IsSelected).ToArray();
                    if (selectedItems.Length > 0)
                    {
                        var tempString = selectedItems.Aggregate(string.Empty, (s, model) => s + model.EntrustNo + ",");
                        var contentString = StringResource.INQUIRY_MSG + tempString;
                        var message = new DialogMessage(contentString, result =>
                        {
                            if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                            {
                                foreach (var model in selectedItems)
                                {
                                    CoreComm.Instance().ReqOrderAction(model.EntrustNo, "");
                                }
                            }
                        });
                        message.Caption = StringResource.INQUIRY_CAPTION;
                        message.Button = MessageBoxButton.OKCancel;
                        message.Icon = MessageBoxImage.Question;
                        Messenger.Default.Send(message, this);
                    }
                    else
                    {
                        var message = new DialogMessage(StringResource.EMPTY_SELECT_MSG, null);
                        message.Caption = Tornenor.Base.Core.CoreResource.GetString(StringResource.WARNING_CAPTION);
                        message.Button = MessageBoxButton.OK;
                        message.Icon = MessageBoxImage.Error;
                        Messenger.Default.Send(message, this);
                    }
                });
            }
        }

        public ICommand OrderAction
        {
            get
            {
                // The command parameter is the single order to cancel, typically bound per row. A
                // null parameter is ignored without showing any dialog.
                return new RelayCommand<OrderModel>((orderModel) =>
                    {
                        if (orderModel != null)
                        {
                            // The entrust number is read before the dialog opens, so the callback
                            // uses that value even if the model changes afterwards.
                            var entrustNo = orderModel.EntrustNo;
                            var message = new DialogMessage(string.Format(StringResource.ACTION_INQUIRY_MSG, entrustNo),
                                (result) =>
                                {
                                    if (result == MessageBoxResult.OK || result == MessageBoxResult.Yes)
                                    {
                                        CoreComm.Instance().ReqOrderAction(entrustNo, "");
                                    }
                                });
                            message.Caption = StringResource.INQUIRY_CAPTION;
                            message.Button = MessageBoxButton.OKCancel;
                            message.Icon = MessageBoxImage.Question;
                            Messenger.Default.Send(message, this);
                        }
                    });
            }
        }
        #endregion

        #region Res
        /// <summary>
        /// A ReturnCode of 0 means success. Any other code forwards ErrorInfo as a
        /// NotificationMessage with no token, and the list is left as it was.
        /// </summary>
        public override void ResQueryCancelOrder(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                // The clear and each add are queued as separate UI actions. CheckBeginInvokeOnUI
                // runs them at once when already on the UI thread, or otherwise queues them
                // asynchronously in call order, so the clear still comes before the adds.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CancelOrderCollection.Clear();
                    });
                dataset.Value.ForEach((dictionary) =>
                    {
                        // Each OrderModel is built from its row dictionary on the calling thread.
                        // Only the collection change is moved to the UI thread, because bound
                        // ObservableCollections must be changed there.
                        var orderModel = new OrderModel(dictionary);
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                CancelOrderCollection.Add(orderModel);
                            });

                    });
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        public override void ResQueryOrder(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                // Unlike ResQueryCancelOrder, the clear and the whole refill run inside one UI
                // action. Here dataset.Value is enumerated and the models are built on the UI
                // thread.
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                {
                    OrderCollection.Clear();
                    dataset.Value.ForEach(dictionary =>
                    {
                        var order = new OrderModel(dictionary);
                        OrderCollection.Add(order);
                    });
                }));
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        public override void ResOrderAction(WfDataSet dataset)
        {
            // The base handling runs before this class's own handling, whatever the return code.
            base.ResOrderAction(dataset);
            if (dataset.ReturnCode == 0)
            {
                // On success both lists are re-queried, because a cancelled order can leave either
                // list. The replies come back through ResQueryCancelOrder and ResQueryOrder.
                CoreComm.Instance().ReqQueryCancelOrder("");
                CoreComm.Instance().ReqQueryOrder("");
            }
            else
            {
                var message = new DialogMessage(dataset.ErrorInfo, null);
                message.Caption = Tornenor.Base.Core.CoreResource.GetString(StringResource.WARNING_CAPTION);
                message.Button = MessageBoxButton.OK;
                message.Icon = MessageBoxImage.Error;
                // This error dialog is sent without a token, so it reaches recipients registered
                // for DialogMessage without one, unlike the command dialogs above.
                Messenger.Default.Send(message);
            }
        }
        #endregion
        #endregion
    }
}
