/*
 * Receives trade-query replies and grows a UI-bound trade list, adding only business numbers it
 * has not seen. Rows from a reply are turned into TradeModel objects on the calling thread, parked
 * in _pendingTrades, and moved into TradeCollection on the UI thread. The lock covers both lists,
 * so a duplicate check always sees a trade whether it is already shown or still waiting for the
 * dispatcher. Error replies go out as a messenger notification; push messages only write their tip
 * text to the console.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    public class TradeViewModel : CommonViewModel
    {
        #region Property require

        private ObservableCollection<TradeModel> _tradeCollection;

        public ObservableCollection<TradeModel> TradeCollection
        {
            get { return _tradeCollection; }
            set
            {
                _tradeCollection = value;
                RaisePropertyChanged("TradeCollection");
            }
        }


        private ListCollectionView _tradeCollectionView;

        public ListCollectionView TradeCollectionView
        {
            get { return _tradeCollectionView; }
            set
            {
                _tradeCollectionView = value;
                RaisePropertyChanged("TradeCollectionView");
            }
        }


        #endregion

        /// <summary>
        /// Protected so the SP subclass guards its own list with the same lock.
        /// </summary>
        protected readonly object _locker;

        /// <summary>
        /// Trades created from a reply but not yet added on the UI thread; without this list a
        /// repeated business number arriving before the dispatch runs would be added twice.
        /// </summary>
        private readonly System.Collections.Generic.List<TradeModel> _pendingTrades = new System.Collections.Generic.List<TradeModel>();



        #region Constructor

        public TradeViewModel()
        {
            _tradeCollection = new ObservableCollection<TradeModel>();
            _locker = new object();
            // The view wraps the collection instance created just above.
            TradeCollectionView = new ListCollectionView(TradeCollection);
        }

        #endregion

        #region Function require

        public ICommand ReqQueryTrade
        {
            get { return new RelayCommand(() => CoreComm.Instance().ReqQueryTrade("")); }
        }

        #endregion

        #region Function res

        public override void ResQueryTrade(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                dataset.Value.ForEach(dictionary =>
                    {
                        var bussinessNo = dictionary["BusinessNo"];

                        lock (_locker)
                        {
                            // Both lists are searched so a trade counts as known from the moment
                            // it is created.
                            var model = TradeCollection.FirstOrDefault(model1 => model1.BusinessNo == bussinessNo)
                                ?? _pendingTrades.FirstOrDefault(model1 => model1.BusinessNo == bussinessNo);
                            if (model != null)
                            {
                                System.Console.WriteLine("客户号：" + model.Account + " 业务号：" + model.BusinessNo);
                                // This return leaves only the lambda for the current row; the
                                // remaining rows are still processed.
                                return;
                            }

                            System.Console.WriteLine("业务号不存在，添加.");
                            var tradeModel = new TradeModel(dictionary);
                            _pendingTrades.Add(tradeModel);
                            // The add and the removal from the pending list happen together under
                            // the lock, so the model is always in at least one of the two lists.
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    lock (_locker)
                                    {
                                        TradeCollection.Add(tradeModel);
                                        _pendingTrades.Remove(tradeModel);
                                    }
                                });
                        }
                    });
            }
            else
            {
                // A failed reply shows nothing new; its ErrorInfo is broadcast as a
                // NotificationMessage.
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        public override void ResMsgPush(WfDataSet dataSet)
        {
            if (dataSet.ReturnCode == 0)
            {
                // Data that is not a string-to-object dictionary is silently ignored; a dictionary
                // without a TIPINFO key throws on the indexer.
                var data = dataSet.Data as System.Collections.Generic.Dictionary<string, object>;
                if (data != null)
                {
                    var tipinfo = data["TIPINFO"] as string;
                    System.Console.WriteLine(tipinfo);
                }
            }
            else
            {
                System.Console.WriteLine(dataSet.ErrorInfo);
            }
        }
        #endregion
    }
}
