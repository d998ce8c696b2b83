/*
 * Holds a position list for a WPF view and turns the user's row selection into quick-trade
 * requests. A query command asks CoreComm for positions, and the result is applied when the
 * overridden ResQueryPosition handler runs: it rebuilds PositionCollection on the UI thread.
 * PositionCollectionView wraps that same collection for display. The quick buy and sell commands
 * read each row's IsSelected flag and build a QuickTrade CtrlMessage for MessageCenter, or send an
 * error dialog message when nothing is selected. PositionSpViewModel reuses the collection and
 * view, fills them from the separate Sp query, and sells every selected row.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;


namespace WelreTro.ViewModel
{
    /// <summary>
    /// Derives from CommonViewModel, whose overridable handlers (ResQueryPosition,
    /// ResSpQueryPosition, Reset) are where query results and resets arrive.
    /// </summary>
    public class PositionViewModel : CommonViewModel
    {
        private ObservableCollection<PositionModel> _positionCollection;

        public ObservableCollection<PositionModel> PositionCollection
        {
            get
            {
                return _positionCollection;
            }
            set
            {
                _positionCollection = value;
                
            }
        }

        private ListCollectionView _positionCollectionView;

        public ListCollectionView PositionCollectionView
        {
            get
            {
                return _positionCollectionView;
            }
            set
            {
                _positionCollectionView = value;
                RaisePropertyChanged("PositionCollectionView");
            }
        }

        protected readonly object _locker;

        public PositionViewModel()
        {
            _positionCollection = new ObservableCollection<PositionModel>();
            _locker = new object();
            // The view is built over the collection instance that exists at this point. Later
            // updates Clear and Add into this same instance rather than replacing it, so the view
            // keeps seeing them.
            PositionCollectionView = new ListCollectionView(PositionCollection);

        }

        // 请求持仓
        public ICommand ReqQueryPosition
        {
            get
            {
                // Each read of the property returns a fresh RelayCommand. Empty strings are passed
                // as both query arguments, and rows are applied only when ResQueryPosition is
                // called with the result.
                return new RelayCommand(() =>
                {
                    CoreComm.Instance().ReqQueryPosition("", "");
                });
            }
        }

        public ICommand QuickBuy
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CtrlMessage message = GetQuickBuyMessage();
                    // A null message means nothing was selected and the error dialog has already
                    // been sent, so nothing is forwarded.
                    if (message != null)
                    {
                        MessageCenter.Instance().GotMessage(message);
                    }
                });
            }
        }

        // 一键买
        public CtrlMessage GetQuickBuyMessage()
        {
            var selectedPositionArray = PositionCollection.Where(model => model.IsSelected).ToArray();
            if (selectedPositionArray.Length > 0)
            {
                // Only the first selected row in collection order is used. For example, with rows
                // A, B and C where B and C are selected, the buy is for B's Symbol alone.
                var positionModel = selectedPositionArray.First();
                return CtrlMessage.CreateMessage(MessageType.QuickTrade, new QuickTradeField
                {
                    Direction = BuyOrSell.Buy,
                    Symbol = positionModel.Symbol
                });
            }
            else
            {
                // The dialog has empty content and no callback, and its caption carries the
                // localized no-selection text.
                var dialogMessage = new DialogMessage("", null)
                {
                    Caption = CoreResource.GetString("AT_CoreResource_NoSelectedItem"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                };
                // Sent with this instance as token, so only recipients registered with this view
                // model as their token receive it.
                Messenger.Default.Send(dialogMessage, this);
            }
            // Reached only on the no-selection path, which tells the caller to skip MessageCenter.
            return null;
        }

        public ICommand QuickSell
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CtrlMessage message = GetQuickSellMessage();
                    if (message != null)
                    {
                        MessageCenter.Instance().GotMessage(message);
                    }
                });
            }
        }

        // 一键卖
        public CtrlMessage GetQuickSellMessage()
        {
            var selectedPositionArray = PositionCollection.Where(model => model.IsSelected).ToArray();
            if (selectedPositionArray.Length > 0)
            {
                // Follows the same selection rule as GetQuickBuyMessage: only the first selected
                // row is sold, with Direction set to Sell.
                var positionModel = selectedPositionArray.First();
                return CtrlMessage.CreateMessage(MessageType.QuickTrade, new QuickTradeField
                {
                    Direction = BuyOrSell.Sell,
                    Symbol = positionModel.Symbol
                });
            }
            else
            {
                var dialogMessage = new DialogMessage("", null)
                {
                    Caption = CoreResource.GetString("AT_CoreResource_NoSelectedItem"),
                    Button = MessageBoxButton.OK,
                    Icon = MessageBoxImage.Error
                };
                Messenger.Default.Send(dialogMessage, this);
            }
            return null;
        }

        public ICommand HandledTrue
        {
            get
            {
                // Marks the mouse event handled, so later handlers along the routed event's path
                // treat it as already dealt with.
                return new RelayCommand<MouseButtonEventArgs>(e => e.Handled = true);
            }
        }

        #region Override 基类方法

        public override void ResQueryPosition(WfDataSet dataset)
        {
            // A ReturnCode of 0 is the success case. Any other code leaves the current rows
            // untouched and only broadcasts ErrorInfo.
            if (dataset.ReturnCode == 0)
            {
                // Collection changes are marshalled to the UI thread because the bound view
                // listens to them. CheckBeginInvokeOnUI runs the lambda at once when already on
                // that thread and queues it otherwise.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // The list is rebuilt, not merged. For example, a result with 3 dictionaries
                    // leaves exactly 3 fresh PositionModel rows, and earlier IsSelected flags are
                    // lost.
                    PositionCollection.Clear();
                    dataset.Value.ForEach(dictionary =>
                    {
                        var positionModel = new PositionModel(dictionary);
                        PositionCollection.Add(positionModel);
                    });
                });
            }
            else
            {
                // Sent without a token, so any recipient registered for NotificationMessage
                // receives it.
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Base state is reset first, and the clear is then queued for the UI thread in the
            // same way as the rebuild in ResQueryPosition.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                PositionCollection.Clear();
            });
        }

        #endregion
    }


    /// <summary>
    /// Variant that reads positions from the Sp query. Its ReqQueryPosition and QuickSell
    /// properties hide the base ones of the same names, so code holding it as a PositionViewModel
    /// still gets the base commands. QuickBuy, the collection and the view are inherited unchanged.
    /// </summary>
    public class PositionSpViewModel : PositionViewModel
    {

        public ICommand ReqQueryPosition
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Asks for the Sp positions, whose rows are applied through ResSpQueryPosition
                    // rather than ResQueryPosition.
                    CoreComm.Instance().ReqSpQueryPosition("", "");
                });
            }
        }

        public ICommand QuickSell
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var selectedPositionArray = PositionCollection.Where(model => model.IsSelected).ToArray();
                    if (selectedPositionArray.Length > 0)
                    {
                        // Unlike the base class, this sends one QuickTrade sell message to
                        // MessageCenter for each selected row, in collection order. For example, 3
                        // selected rows produce 3 messages.
                        foreach (var positionModel in selectedPositionArray)
                        {
                            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.QuickTrade, new QuickTradeField
                            {
                                Direction = BuyOrSell.Sell,
                                Symbol = positionModel.Symbol
                            }));
                        }
                    }
                    else
                    {
                        var dialogMessage = new DialogMessage("", null)
                        {
                            Caption = CoreResource.GetString("AT_CoreResource_NoSelectedItem"),
                            Button = MessageBoxButton.OK,
                            Icon = MessageBoxImage.Error
                        };
                        Messenger.Default.Send(dialogMessage, this);
                    }
                });
            }
        }

        #region override 基类方法

        /// <summary>
        /// Left empty, so a plain position reply never overwrites the Sp rows held in the shared
        /// collection.
        /// </summary>
        public override void ResQueryPosition(WfDataSet dataset)
        {
        }

        public override void ResSpQueryPosition(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    PositionCollection.Clear();
                    dataset.Value.ForEach(dictionary =>
                    {
                        // PositionSpModel rows are stored in the inherited PositionModel
                        // collection, so they show through the same view.
                        var positionModel = new PositionSpModel(dictionary);
                        PositionCollection.Add(positionModel);
                    });
                });
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        #endregion
    }
}
