/*
 * Supplies the main window's title and two commands that post control messages to MessageCenter.
 * The title joins a base text, picked once from the app type in the constructor, with an
 * underscore and the status bar's UserCurrentStatus. The title is rebuilt whenever that status
 * property changes. ChangeAccount asks CoreCache for the next account and posts a switch only when
 * it differs from the logged-in CLIENT_ID.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using System;  
using System.Windows;
using System.Windows.Input;

using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Core;
using WelreTro.ViewModel.Base;
using WelreTro.Properties;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private bool _showTrade;
        private string _appTitle;
        /// <summary>
        /// Assigned only in the constructor. For any AppType other than the two checked it stays
        /// null, and the title then starts with the underscore.
        /// </summary>
        private readonly string _baseTitle;

        /// <summary>
        /// Set from outside, and the setter raises no change notification.
        /// </summary>
        private System.Windows.Window _owner;

        #region Properties

        public System.Windows.Window Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        public string AppTitle
        {
            get
            {
                return _appTitle;
            }
            set
            {
                _appTitle = value;
                RaisePropertyChanged("AppTitle");
            }
        }

        public bool ShowTrade
        {
            get
            {
                return _showTrade;
            }
            set
            {
                _showTrade = value;
                RaisePropertyChanged("ShowTrade");
            }
        }
        #endregion Properties

        #region Command

        public ICommand MultiAccountLogin
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Posts AddTradeLogin with a null payload.
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.AddTradeLogin, null));
                });
            }
        }

        /// <summary>
        /// Does nothing before a login has stored CLIENT_ID. It also does nothing when NextAccount
        /// returns the current account, for example when only one account exists.
        /// </summary>
        public ICommand ChangeAccount
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
                    {
                        string nextAccount = CoreCache.Instance().NextAccount();
                        if (nextAccount != CoreCache.Instance().CurrentUserInfo["CLIENT_ID"])
                        {
                            // The next account's identifier travels as the message payload.
                            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ChangeTradeAccount, nextAccount));
                        }
                    }
                });
            }
        }

        #endregion Command

        #region Construct

        public MainWindowViewModel()
        {
            if (Tornenor.Base.Properties.Settings.Default.AppType == AppType.ClientCash)
            {
                _baseTitle = "WFATC模拟版客户端";
            }
            else if (Tornenor.Base.Properties.Settings.Default.AppType == AppType.ClientBbank)
            {
                _baseTitle = "WFATC证券版客户端";
            }
          
            AppTitle = _baseTitle + "_" + ViewModelLocator.StatusBarStatic.UserCurrentStatus;

            // Only UserCurrentStatus changes rebuild the title. The handler stays attached to the
            // static status bar view model, which therefore keeps this instance referenced.
            ViewModelLocator.StatusBarStatic.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName.Equals("UserCurrentStatus"))
                {
                    AppTitle = _baseTitle + "_" + ViewModelLocator.StatusBarStatic.UserCurrentStatus;
                }
            };
        }

        #endregion Construct
    }
}
