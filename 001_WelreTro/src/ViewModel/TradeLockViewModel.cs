/*
 * Unlocks a locked trading screen. The entered account and password are checked for emptiness and
 * then against the cached password list, a resource-based tip is set on each failure, and an
 * UnLockTrade message is broadcast on success.
 */
using Tornenor.Base.Common;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Tornenor.Base.Core;
using WelreTro.Core;

namespace WelreTro.ViewModel
{
    public class TradeLockViewModel : Base.CommonViewModel
    {
        private string _account;
        public string Account
        {
            get { return _account; }
            set
            {
                _account = value;
                this.RaisePropertyChanged("Account");
            }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                this.RaisePropertyChanged("Password");
            }
        }

        private string _textTip;
        public string TextTip
        {
            get { return _textTip; }
            set
            {
                _textTip = value;
                this.RaisePropertyChanged("TextTip");
            }
        }

        public TradeLockViewModel()
        {
        }

        /// <summary>
        /// Each read creates a new command bound to OnSubmitExcute.
        /// </summary>
        public System.Windows.Input.ICommand OnSubmit { get { return new RelayCommand(OnSubmitExcute); } }
        private void OnSubmitExcute()
        {
            // Checks stop at the first failure, so only one tip shows: empty account, then empty
            // password, then mismatch.
            if (string.IsNullOrEmpty(Account))
            {
                TextTip = CoreResource.GetString("view_account_list_current_account_is_empty");
                return;
            }
            else
            {
                if (string.IsNullOrEmpty(Password))
                {
                    TextTip = CoreResource.GetString("view_update_pwd_original_is_empty");
                    return;
                }
                else
                {
                    // An account missing from AccountPwdList fails like a wrong password; the
                    // comparison is exact, case-sensitive string equality.
                    if (CoreCache.Instance().AccountPwdList.ContainsKey(Account) && Password == CoreCache.Instance().AccountPwdList[Account])
                    {
                        Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.UnLockTrade, null));
                    }
                    else
                    {
                        TextTip = CoreResource.GetString("tornenor_trade_lock_error_message");
                        // The password is cleared after a mismatch so it must be typed again;
                        // TextTip is left unchanged on success.
                        Password = "";
                    }
                    return;
                }
            }
        }

    }
}
