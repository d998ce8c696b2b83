/*
 * Manages the login form: OnSubmit checks account, password and verification code in turn,
 * compares the code with IdentifyingCodeReal, then asks CoreComm to log in and disables submit.
 * The reply arrives as a WfDataSet through Messenger, and MessageCenter_GotMessage passes only
 * CLIENT_LOGIN replies on to ResClientLogin. On success ResClientLogin stores the remembered
 * account, sends LoginCorrect and records the account in a comma-separated history setting. On
 * failure it shows the error, clears password and code, and sends CreateIdentifyingCode. Either
 * way submit is enabled again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using WelreTro.Core;
using WelreTro.ViewModel.Base;
using Tornenor.Base.Common;
using WFUtil;
using Tornenor.Base.Core;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// </summary>
    public class LoginViewModel : CommonViewModel
    {
        /// <summary>
        /// Notification texts sent through Messenger with this view model as sender. Listeners
        /// match on these string values, which differ from the constant names.
        /// </summary>
        public const string LoginCorrect = "CloseLogin";
        public const string CreateIdentifyingCode = "LoginFailed";

        private string _account;
        private string _password;
        private string _identifyingCode;
        private bool _submitEnabled;
        private string _textTip;

        /// <summary>
        /// Expected verification code, set from outside this class and compared with
        /// IdentifyingCode in OnSubmit. Its setter raises no change notification.
        /// </summary>
        private string _identifyingCodeReal;
        /// <summary>
        /// Parsed once in the constructor. AddHisAccountList later updates only the settings
        /// string, not this list.
        /// </summary>
        private List<string> _hisAccountList;

        #region Properties

        public string Account
        {
            get
            {
                return _account;
            }
            set
            {
                _account = value;
                RaisePropertyChanged("Account");
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string IdentifyingCode
        {
            get
            {
                return _identifyingCode;
            }
            set
            {
                _identifyingCode = value;
                RaisePropertyChanged("IdentifyingCode");
            }
        }

        public string IdentifyingCodeReal
        {
            get
            {
                return _identifyingCodeReal;
            }
            set
            {
                _identifyingCodeReal = value;
            }
        }

        public string TextTip
        {
            get
            {
                return _textTip;
            }
            set
            {
                _textTip = value;
                RaisePropertyChanged("TextTip");
            }
        }

        public bool SubmitEnabled
        {
            get
            {
                return _submitEnabled;
            }
            set
            {
                _submitEnabled = value;
                RaisePropertyChanged("SubmitEnabled");
            }
        }

        public List<string> HisAccountList
        {
            get
            {
                return _hisAccountList;
            }
            set
            {
                _hisAccountList = value;
            }
        }

        #endregion Properties

        #region Construct

        public LoginViewModel()
        {
            Account = Properties.Settings.Default.RememberAccount;
            SubmitEnabled = true;

            // Registers for every WfDataSet broadcast. Login replies reach ResClientLogin only
            // through this registration and the filter in MessageCenter_GotMessage.
            Messenger.Default.Register<WfDataSet>(this, MessageCenter_GotMessage);

            // The stored history ends with a comma, so Split yields a trailing empty entry that
            // the filter drops: "a,b," becomes [a, b].
            string[] hisAccountListArray = Properties.Settings.Default.HisAccountList.Split(',');
            HisAccountList = hisAccountListArray.Where((t) => { return !string.IsNullOrEmpty(t); }).ToList();
        }

        #endregion Construct

        #region Command

        /// <summary>
        /// A new RelayCommand is built on each get. The checks run in a fixed order and stop at the
        /// first failure, so only one tip is shown at a time.
        /// </summary>
        public ICommand OnSubmit
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (string.IsNullOrEmpty(Account))
                    {
                        TextTip = CoreResource.GetString("pubLoginAccountWarning");
                        return;
                    }

                    if (string.IsNullOrEmpty(Password))
                    {
                        TextTip = CoreResource.GetString("pubLoginPwdWarning");
                        return;
                    }

                    if (string.IsNullOrEmpty(IdentifyingCode))
                    {
                        TextTip = CoreResource.GetString("pubLoginIdentifyingCodeWarning");
                        return;
                    }

                    // This is an exact, case-sensitive comparison. On a mismatch the typed code is
                    // cleared, CreateIdentifyingCode is sent, and no login request is made.
                    if (IdentifyingCodeReal != IdentifyingCode)
                    {
                        TextTip = "验证码输入错误";
                        IdentifyingCode = "";
                        Messenger.Default.Send(new NotificationMessage(CreateIdentifyingCode), this);
                        return;
                    }

                    CoreComm.Instance().ReqClientLogin(Account, Password, "");

                    // Stays false until ResClientLogin runs, which sets it back to true after
                    // success and failure alike.
                    SubmitEnabled = false;
                });
            }
        }
        #endregion Command

        #region Public Method

        public override void ResClientLogin(WfDataSet dataset)
        {
            base.ResClientLogin(dataset);

            // ReturnCode 0 is the success case, and the first row of Value must then hold
            // CLIENT_ID.
            if (dataset.ReturnCode == 0)
            {
                TextTip = CoreResource.GetString("pubLoginSuccess");

                // Stores the server-returned CLIENT_ID rather than the typed Account, or an empty
                // string when remembering is off.
                Properties.Settings.Default.RememberAccount =
                    Properties.Settings.Default.IsRememberAccount ? dataset.Value[0]["CLIENT_ID"] : string.Empty;

                // Sent before the history is updated. AddHisAccountList still reads Password,
                // which only the failure branch clears.
                Messenger.Default.Send(new NotificationMessage(LoginCorrect), this);

                AddHisAccountList(dataset.Value[0]["CLIENT_ID"]);
            }
            else
            {
                TextTip = dataset.ErrorInfo;
                Password = "";
                IdentifyingCode = "";
                Messenger.Default.Send(new NotificationMessage(CreateIdentifyingCode), this);
            }

            SubmitEnabled = true;
        }
        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Moves account to the front of the comma-separated history and drops any earlier copy.
        /// Example: stored "b,a," with account a gives [b, a], then [b], then [a, b], saved as
        /// "a,b,". An empty history with account c saves "c,". It also maps account to the current
        /// Password in CoreCache, replacing any earlier entry.
        /// </summary>
        private void AddHisAccountList(string account)
        {
            string localHisAccountList = Properties.Settings.Default.HisAccountList;
            string currentHisAccountList = "";

            if (string.IsNullOrEmpty(localHisAccountList))
            {
                currentHisAccountList += account;
                currentHisAccountList += ",";
            }
            else
            {
                string[] hisAccountListArray = localHisAccountList.Split(',');
                List<string> hisAccountList = hisAccountListArray.Where((t) => { return !string.IsNullOrEmpty(t); }).ToList();
                if (hisAccountList.Contains(account))
                {
                    hisAccountList.Remove(account);
                }
                hisAccountList.Insert(0, account);

                foreach (string his_account in hisAccountList)
                {
                    currentHisAccountList += his_account;
                    currentHisAccountList += ",";
                }
            }

            Properties.Settings.Default.HisAccountList = currentHisAccountList;
            CoreCache.Instance().AccountPwdList[account] = Password;
        }

        /// <summary>
        /// Ignores every dataset whose FuncNo is not CLIENT_LOGIN.
        /// </summary>
        private void MessageCenter_GotMessage(WfDataSet dataSet)
        {
            if (dataSet.FuncNo == FuncNo.CLIENT_LOGIN)
            {
                ResClientLogin(dataSet);
            }
        }
        #endregion Private Method
    }
}
