/*
 * Keeps a numbered list of score-unfreeze records. The ReqQuery command asks CoreComm for them,
 * and the overridden ReqQueryClientScoreUnfreeze handler receives the dataset and rebuilds
 * ScoreUnfreezeCollection on the UI thread from the rows whose status is not "0".
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    public class QueryScoreUnfreezeViewModel : CommonViewModel
    {
        private ObservableCollection<ScoreUnfreezeModel> _scoreUnfreezeCollection;

        public ObservableCollection<ScoreUnfreezeModel> ScoreUnfreezeCollection
        {
            get
            {
                return _scoreUnfreezeCollection;
            }
            set
            {
                _scoreUnfreezeCollection = value;
                RaisePropertyChanged("ScoreUnfreezeCollection");
            }
        }

        public QueryScoreUnfreezeViewModel()
        {
            ScoreUnfreezeCollection = new ObservableCollection<ScoreUnfreezeModel>();
        }

        public ICommand ReqQuery
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CoreComm.Instance().ReqQueryClientScoreUnfreeze("");
                });
            }
        }

        public override void ReqQueryClientScoreUnfreeze(WfDataSet dataset)
        {
            // The base handler runs first, before any filtering or error reporting here.
            base.ReqQueryClientScoreUnfreeze(dataset);
            if (dataset.ReturnCode == 0)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ScoreUnfreezeCollection.Clear();
                    // Index is 1-based and counts only kept rows. For example, statuses "1", "0",
                    // "2" give Index values "1" and "2".
                    int index = 1;
                    // When Value is null nothing is added, so the collection is left empty after
                    // the Clear.
                    dataset.Value?.ForEach(dictionary =>
                    {
                        // A row without F_cStatus counts as "", which is not "0", so that row is
                        // kept.
                        string Status = dictionary.ContainsKey("F_cStatus") ? dictionary["F_cStatus"] : "";
                        if (Status != "0")
                        {
                            var model = new ScoreUnfreezeModel(dictionary);
                            model.Index = index.ToString();
                            ScoreUnfreezeCollection.Add(model);
                            index++;
                        }
                    });
                });
            }
            else
            {
                // On a non-zero ReturnCode the old rows stay and ErrorInfo is broadcast.
                Messenger.Default.Send(new NotificationMessage(dataset.ErrorInfo));
            }
        }
    }
}
