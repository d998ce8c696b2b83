/*
 * Shows a client's asset-level and integral figures as display strings. ReqQuery sends two
 * separate requests through CoreComm. Their replies fill the fields in the overridden
 * ResQueryClientLevel (five fields) and ResQueryClientIntegral (three fields), each reading from
 * the first row of the reply. ResetValue blanks all eight fields, while CloseTrade and
 * MinimizeTrade only post control messages to MessageCenter.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System.Windows.Input;

using WelreTro.Core;
using WelreTro.ViewModel.Base;

using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WFUtil;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// </summary>
    public class QueryScoreViewModel : CommonViewModel
    {
        /// <summary>
        /// Values are kept exactly as the reply supplies them, with no parsing or formatting.
        /// </summary>
        private string _allAvgAsset;
        private string _allInBalance;
        private string _allOutBalance;
        private string _assetLevel;
        private string _enableIntegral;
        private string _frozenIntegral;
        private string _monAvgBizBalance;
        private string _overdueIntegral;

        #region Properties

        public string AllAvgAsset
        {
            get
            {
                return _allAvgAsset;
            }
            set
            {
                _allAvgAsset = value;
                RaisePropertyChanged("AllAvgAsset");
            }
        }

        public string AllInBalance
        {
            get
            {
                return _allInBalance;
            }
            set
            {
                _allInBalance = value;
                RaisePropertyChanged("AllInBalance");
            }
        }

        public string AllOutBalance
        {
            get
            {
                return _allOutBalance;
            }
            set
            {
                _allOutBalance = value;
                RaisePropertyChanged("AllOutBalance");
            }
        }

        public string AssetLevel
        {
            get
            {
                return _assetLevel;
            }
            set
            {
                _assetLevel = value;
                RaisePropertyChanged("AssetLevel");
            }
        }

        public string EnableIntegral
        {
            get
            {
                return _enableIntegral;
            }
            set
            {
                _enableIntegral = value;
                RaisePropertyChanged("EnableIntegral");
            }
        }

        public string FrozenIntegral
        {
            get
            {
                return _frozenIntegral;
            }
            set
            {
                _frozenIntegral = value;
                RaisePropertyChanged("FrozenIntegral");
            }
        }

        public string MonAvgBizBalance
        {
            get
            {
                return _monAvgBizBalance;
            }
            set
            {
                _monAvgBizBalance = value;
                RaisePropertyChanged("MonAvgBizBalance");
            }
        }

        public string OverdueIntegral
        {
            get
            {
                return _overdueIntegral;
            }
            set
            {
                _overdueIntegral = value;
                RaisePropertyChanged("OverdueIntegral");
            }
        }
        #endregion Public Properties

        #region Public Command

        /// <summary>
        /// Sets every field to an empty string rather than null, raising a change notification for
        /// each.
        /// </summary>
        public ICommand ResetValue
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AssetLevel = "";
                    MonAvgBizBalance = "";
                    AllAvgAsset = "";
                    AllInBalance = "";
                    AllOutBalance = "";
                    EnableIntegral = "";
                    FrozenIntegral = "";
                    OverdueIntegral = "";
                });
            }
        }

        /// <summary>
        /// 查询信息
        /// </summary>
        public ICommand ReqQuery
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Sends two independent requests with empty arguments. Each reply is handled
                    // by its own override, so one group of fields can update while the other does
                    // not.
                    CoreComm.Instance().ReqQueryClientLevel("");
                    CoreComm.Instance().ReqQueryClientIntegral("");
                });
            }
        }

        public ICommand CloseTrade
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Posts CloseTrade with a null payload. MinimizeTrade below differs only in
                    // posting CollapseTrade.
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CloseTrade, null));
                });
            }
        }

        public ICommand MinimizeTrade
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
                });
            }
        }
        #endregion Public Command

        #region Public Method

        /// <summary>
        /// Calls the base handler first, then copies five fields from row 0.
        /// </summary>
        public override void ResQueryClientLevel(WfDataSet dataset)
        {
            base.ResQueryClientLevel(dataset);

            // A nonzero ReturnCode or an empty Value leaves every field at its previous value and
            // shows no message. The earlier figures stay visible until ResetValue runs or a later
            // successful reply arrives.
            if (dataset.ReturnCode == 0 && dataset.Value.Count > 0)
            {
                AssetLevel = dataset.Value[0]["asset_level"];
                MonAvgBizBalance = dataset.Value[0]["mon_avg_biz_balance"];
                AllAvgAsset = dataset.Value[0]["all_avg_asset"];
                AllInBalance = dataset.Value[0]["all_in_balance"];
                AllOutBalance = dataset.Value[0]["all_out_balance"];
            }
        }

        /// <summary>
        /// Follows the same pattern as ResQueryClientLevel for the three integral fields, and its
        /// guard has the same effect on failure.
        /// </summary>
        public override void ResQueryClientIntegral(WfDataSet dataset)
        {
            base.ResQueryClientIntegral(dataset);

            if (dataset.ReturnCode == 0 && dataset.Value.Count > 0)
            {
                EnableIntegral = dataset.Value[0]["enable_integral"];
                FrozenIntegral = dataset.Value[0]["frozen_integral"];
                OverdueIntegral = dataset.Value[0]["overdue_integral"];
            }
        }
        #endregion Public Method
    }
}
