/*
 * Keeps a per-trade list from the SP trade-query reply and shows it either row by row or summed
 * per instrument and side. ResSpQueryTrade replaces TradeModels with one model per distinct
 * SBUSINESSNO, then rebuilds the inherited TradeCollection on the UI thread in the mode chosen by
 * SelectedIndex. OnTypeSelectIndex switches mode and rebuilds at once when trades exist.
 * TradeModels is read and written under the base class's _locker, so a reply and a mode switch can
 * overlap safely.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.Common;
using WelreTro.Core;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    public class TradeSpViewModel : TradeViewModel
    {
        public ICommand ReqQueryTrade
        {
            // Each read of the property builds a fresh RelayCommand that sends the query when
            // executed.
            get { return new RelayCommand(() => CoreComm.Instance().ReqSpQueryTrade("")); }
        }

        /// <summary>
        /// Raw trades from the latest successful reply, guarded by _locker; TradeCollection only
        /// holds what is currently displayed.
        /// </summary>
        public List<TradeSpModel> TradeModels { get; set; }
        /// <summary>
        /// 0 selects the row-by-row detail view; any other value selects the grouped summary.
        /// </summary>
        public int SelectedIndex { get; set; }

        public TradeSpViewModel()
        {
            TradeModels = new List<TradeSpModel>();
            SelectedIndex = 0;
        }

        public override void ResQueryTrade(WfDataSet dataset)
        {

        }

        public override void ResSpQueryTrade(WfDataSet dataset)
        {
            if (dataset.ReturnCode == 0)
            {
                lock (_locker)
                {
                    // Clearing first makes each successful reply replace the previous list rather
                    // than extend it.
                    TradeModels.Clear();
                }
                dataset.Value.ForEach(dictionary =>
                    {
                        var bussinessNo = dictionary["SBUSINESSNO"];
                        lock (_locker)
                        {
                            // Only the first row with a given SBUSINESSNO is kept, so repeated
                            // rows in one reply are dropped.
                            var model = TradeModels.FirstOrDefault(model1 => model1.BusinessNo == bussinessNo);
                            if (model == null)
                            {
                                var tradeSpModel = new TradeSpModel(dictionary);
                                TradeModels.Add(tradeSpModel);
                            }
                        }
                    });

                // The rebuild is dispatched to the UI thread because TradeCollection is an
                // ObservableCollection that the view observes.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        if (SelectedIndex == 0)
                        {
                            OnDetail();
                        }
                        else
                        {
                            OnCollect();
                        }
                    });
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }

        public void OnTypeSelectIndex(int index)
        {
            if (TradeModels == null) return;
            if (SelectedIndex == index) return;
            //save selected index
            SelectedIndex = index;
            // With no trades the index is only saved; the next reply is shown in that mode.
            if (TradeModels.Count <= 0) return;
            if (SelectedIndex == 0)
            {
                OnDetail();
            }
            else
            {
                OnCollect();
            }
        }

        /// <summary>
        /// Detail mode shows every stored trade as its own row; the clear runs outside the lock,
        /// the copy inside it.
        /// </summary>
        private void OnDetail()
        {
            TradeCollection.Clear();
            lock (_locker)
            {
                TradeModels.ForEach(model => TradeCollection.Add(model));
            }
        }

        private void OnCollect()
        {
            List<TradeSpModel> tradeModels;
            lock (_locker)
            {
                // A snapshot is taken under the lock so the grouping and parsing below run without
                // holding it.
                tradeModels = TradeModels.ToList();
            }
            // Trades with equal Symbol, Name and EntrustBs collapse to one row; amount and balance
            // strings must parse as doubles. E.g. amounts 100 and 300 with balances 1000 and 3300
            // give amount 400.00, balance 4300.00 and price 4300/400 = 10.75, an amount-weighted
            // average.
            var result = tradeModels.GroupBy(model => new
                {
                    model.Symbol,
                    model.Name,
                    model.EntrustBs
                }).Select(models => new TradeSpModel
                    {
                        Symbol = models.Key.Symbol,
                        Name = models.Key.Name,
                        EntrustBs = models.Key.EntrustBs,
                        BusinessAmount = models.Sum(model => double.Parse(model.BusinessAmount)).ToString("0.00"),
                        BusinessBalance = models.Sum(model => double.Parse(model.BusinessBalance)).ToString("0.00"),
                        BusinessPrice = (models.Sum(model => double.Parse(model.BusinessBalance)) / models.Sum(model => double.Parse(model.BusinessAmount))).ToString("0.00"),
                        EntrustProp = "",
                        BusinessTime = "",
                        BusinessNo = ""
                    })

                        .ToList();
            // The summary rows replace whatever the collection held before.
            TradeCollection.Clear();
            result.ForEach(model => TradeCollection.Add(model));
        }
    }
}
