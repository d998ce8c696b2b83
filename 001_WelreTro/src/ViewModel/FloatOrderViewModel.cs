/*
 * Builds the user label for the floating order view from a resource string, adding the branch
 * number and user id when the cached user info has them.
 */
using GalaSoft.MvvmLight;
using WelreTro.Core;
using WelreTro.Properties;

namespace WelreTro.ViewModel
{
    public class FloatOrderViewModel : ViewModelBase
    {
        private string _userName;
        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                _userName = value;
            }
        }

        /// <summary>
        /// Example: label "User", branch "01" and id "8800" give "User-01(8800)"; if a key is
        /// missing, only its part is dropped.
        /// </summary>
        public FloatOrderViewModel()
        {
            UserName = Resources.lb_userName;
            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("oper_branch_num"))
            {
                UserName += "-" + CoreCache.Instance().CurrentUserInfo["oper_branch_num"];
            }

            if (CoreCache.Instance().CurrentUserInfo.ContainsKey("user_id"))
            {
                UserName += "(" + CoreCache.Instance().CurrentUserInfo["user_id"] + ")";
            }
        }
    }
}
