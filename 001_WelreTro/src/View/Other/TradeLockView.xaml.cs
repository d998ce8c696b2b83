/*
 * Code-behind for the lock view; SetLockViewShow resets ViewModelTradeLock on every lock and
 * unlock and, when locking, fills in the account.
 */
using Tornenor.Base.Common;
using WelreTro.Core;

namespace WelreTro.View.Other
{
    /// <summary>
    /// 交易锁定界面：盖住交易区，输入当前账号的登录密码才能解锁
    /// </summary>
    public partial class TradeLockView
    {
        public TradeLockView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 每次锁定或解锁都清空密码和提示；锁定时填入当前账号并把焦点放到密码框
        /// </summary>
        public void SetLockViewShow(bool show)
        {
            ViewModelTradeLock.Password = "";
            ViewModelTradeLock.TextTip = "";
            if (show)
            {
                string account;
                // If the user info has no fund account, account stays null and so does Account.
                CoreCache.Instance().CurrentUserInfo.TryGetValue(XConstants.FundAcc, out account);
                ViewModelTradeLock.Account = account;
                passwordBox.Focus();
            }
        }
    }
}
