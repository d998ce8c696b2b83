/*
 * Backs a status bar with the signed-in user's status text, a flag for showing the trade area and
 * an observable list of accounts, all of which raise change notifications for binding. Its
 * commands do no work themselves. Adding or removing a trade login and switching account are
 * posted to MessageCenter as CtrlMessage objects, while locking the trade area is sent through the
 * MvvmLight Messenger. ResetUserCurrentStatus returns the three values to their empty state, and
 * RemoveAccount drops entries by account number. Both work on the list the constructor creates, so
 * that list must exist before either runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression.Controls;
using WelreTro.Core;
using WelreTro.ViewModel.Model;

namespace WelreTro.ViewModel
{
    public class StatusBarViewModel : ViewModelBase
    {
        #region Member Variable

        private string _userCurrentStatus;
        private bool _showTrade;
        private ObservableCollection<AccountModel> _accountDataList;

        #endregion Member Variable
        #region Properties

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public string UserCurrentStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _userCurrentStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _userCurrentStatus = value;
                RaisePropertyChanged("UserCurrentStatus");
            }
        }

        public bool ShowTrade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _showTrade; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _showTrade = value;
                RaisePropertyChanged("ShowTrade");
            }
        }

        /// <summary>
        /// Replacing the whole collection notifies the binding through PropertyChanged, while
        /// adding or removing items is reported by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<AccountModel> AccountDataList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _accountDataList; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _accountDataList = value;
                RaisePropertyChanged("AccountDataList");
            }
        }
        #endregion Properties

        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StatusBarViewModel()
        {
            // The list is created before ResetUserCurrentStatus runs, because the reset calls
            // Clear on it and would otherwise dereference null.
            AccountDataList = new ObservableCollection<AccountModel>();
            ResetUserCurrentStatus();
        }

        #endregion
        /// <summary>
        /// Each read of this property builds a new RelayCommand, which only posts an AddTradeLogin
        /// message with no payload and leaves showing the dialog to whoever handles that message.
        /// </summary>
        public ICommand AddTradeLogin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var command = new Action(() =>
                {
                    // 弹出交易登录弹窗
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.AddTradeLogin, null));
                });

                return new RelayCommand(command);
            }
        }

        public ICommand RemoveTradeLogin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var command = new Action(() =>
                {
                    // 移除交易登录
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.RemoveTradeLogin, null));
                });

                return new RelayCommand(command);
            }
        }

        public ICommand ChangeAccount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var command = new Action(() =>
                {
                    // 切换账号
                    if (CoreCache.Instance().CurrentUserInfo.ContainsKey("CLIENT_ID"))
                    {
                        // This runs only when the current user info holds a CLIENT_ID, so with no
                        // logged-in client the command does nothing.
                        var nextAccount = CoreCache.Instance().NextAccount();
                        // The message is sent only when the next account differs from the current
                        // one, so if NextAccount returns the same CLIENT_ID, for example with a
                        // single account, nothing is posted.
                        if (nextAccount != CoreCache.Instance().CurrentUserInfo["CLIENT_ID"])
                        {
                            MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ChangeTradeAccount, nextAccount));
                        }
                    }
                });

                return new RelayCommand(command);
            }
        }

        /// <summary>
        /// 锁定交易区, 输入当前账户的登录密码才能解锁
        /// </summary>
        public ICommand LockTrade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This goes through Messenger.Default rather than MessageCenter, so only
                // recipients registered with the MvvmLight messenger for this message type receive
                // it.
                return new RelayCommand(() => Messenger.Default.Send(CtrlMessage.CreateMessage(MessageType.LockTrade, null)));
            }
        }
        /// <summary>
        /// Puts the status bar into its logged-out state: the status text becomes the IDS_UNKNOWN
        /// resource string, the trade area is hidden and every account is removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetUserCurrentStatus()
        {
            UserCurrentStatus = CoreResource.GetString(StringId.IDS_UNKNOWN);
            ShowTrade = false;
            AccountDataList.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAccount(string account)
        {
            // The loop walks from the end so that RemoveAt does not shift entries still to be
            // visited, which lets every match be removed. For example, with [A, B, A] and account
            // A, index 2 is removed first, then B is kept, then index 0 is removed, leaving [B].
            for (int i = AccountDataList.Count - 1; i >= 0; i--)
            {
                // account is the receiver of Equals, so a null account throws once the list has
                // any entry, while an empty list returns without calling it.
                if (account.Equals(AccountDataList[i].AccountNum))
                {
                    AccountDataList.RemoveAt(i);
                }
            }
        }
    }
}
