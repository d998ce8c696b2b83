/*
 * Holds client-side session data in one process-wide instance: per-account user records keyed by
 * fund account, plus the account list, price units and account passwords. Each user record is a
 * string dictionary stored as object in UserInfoList; AddNewUser creates it, and every reader
 * casts it back, so the casts assume each value was added through this class. CurrentUserInfo
 * points at one of those same dictionaries, so writes through AddUserInfo, or clearing a record,
 * show through it. SetEntrustToken feeds login results into the records, and NextAccount rotates
 * through AccountList starting from the current user.
 */
using System.Collections.Generic;
using System.Linq;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using WelreTro.Core;
using WelreTro.Core.Language;

// ReSharper disable CheckNamespace
namespace WelreTro.Core
{
    /// <summary>
    /// 缓存类，统一缓存前端数据
    /// </summary>
    class CoreCache
    {
        private static CoreCache _instance;
        private static readonly object Locked = new object();

        private CoreCache()
        {
            CurrentUserInfo = new Dictionary<string, string>();
            UserInfoList = new Dictionary<string, object>();
            AccountList = new List<string>();
            PriceUnitList = new Dictionary<string, object>();
            AccountPwdList = new Dictionary<string, string>();
        }

        /// <summary>
        /// 当前用户资料表
        /// </summary>
        public Dictionary<string, string> CurrentUserInfo { get; private set; }

        /// <summary>
        /// 用户信息表
        /// </summary>
        public Dictionary<string, object> UserInfoList { get; private set; }

        /// <summary>
        /// 资金账户列表
        /// </summary>
        public List<string> AccountList { get; private set; }

        /// <summary>
        /// 报价单位列表
        /// </summary>
        public Dictionary<string, object> PriceUnitList { get; set; }

        /// <summary>
        /// 资金账号-密码列表
        /// </summary>
        public Dictionary<string,string> AccountPwdList { get; set; }

        /// <summary>
        /// Is trade locked.
        /// </summary>
        public bool IsTradeLocked = false;

        /// <summary>
        /// 取CoreCache实例
        /// </summary>
        /// <returns>CoreCache的对象实例</returns>
        public static CoreCache Instance()
        {
            // Double-checked locking: the outer check skips the lock once the instance exists, and
            // the inner check stops two racing first callers from creating two instances.
            if (_instance == null)
                lock (Locked)
                {
                    _instance = _instance ?? new CoreCache();
                }
            return _instance;
        }

        /// <summary>
        /// 添加一个新的用户资料对象，以资金账号作为主键
        /// </summary>
        /// <param name="account">资金账户</param>
        public void AddNewUser(string account)
        {
            // Replaces any existing record for the account with a fresh one holding only its
            // Account field.
            UserInfoList[account] = new Dictionary<string, string>() { { "Account", account } };
        }


        /// <summary>
        /// 增加一项用户名资料：例如增加营业部资料
        /// </summary> 
        /// <param name="account">资金账户</param>
        /// <param name="field">要增加的字段名</param>
        /// <param name="value">要增加的字段的值</param>
        /// <param name="createIfNotExist">如果用户不存在是否创建</param>
        /// <exception cref="WfException">首先要添加资金账号和密码信息，否则作添加用户资料操作时会引发异常</exception>
        public void AddUserInfo(string account, string field, string value, bool createIfNotExist = true)
        {
            // With createIfNotExist false, an unknown account throws WfException; otherwise an
            // empty record is created first, and the field is then written, overwriting any
            // earlier value.
            if (!UserInfoList.ContainsKey(account))
            {
                if (createIfNotExist)
                    AddNewUser(account);
                else
                    throw new WfException("拟添加的用户：" + account + "不存在！");
            }
            var userInfo = (Dictionary<string, string>)UserInfoList[account];
            userInfo[field] = value;
        }

        /// <summary>
        /// 以字典的方式增加用户资料：Key，Value各个字段
        /// </summary>
        /// <param name="dic">字典</param>
        /// <param name="createIfNotExist">如果用户不存在是否创建</param>
        public void AddUserInfo(Dictionary<string, string> dic, bool createIfNotExist = true)
        {
            // The dictionary must contain an "Account" key, which selects the record; unlike the
            // single-field overload, this one also makes that record the current user.
            var account = dic["Account"];
            if (!UserInfoList.ContainsKey(account))
            {
                if (createIfNotExist)
                    AddNewUser(account);
                else
                    throw new WfException("拟添加的用户：" + account + "不存在！");
            }
            CurrentUserInfo = (Dictionary<string, string>)UserInfoList[account];
            // Every pair is copied into the record, so existing fields are overwritten and fields
            // absent from dic are kept.
            dic.ToList().ForEach(pair => CurrentUserInfo[pair.Key] = pair.Value);
        }

        /// <summary>
        /// 设置当前用户
        /// </summary>
        /// <param name="account">资金账户</param>
        /// <returns>true：如果账户存在，否则false。</returns>
        public bool SetCurUser(string account)
        {
            if (!UserInfoList.ContainsKey(account))
                return false;
            // When the account is unknown nothing changes, and CurrentUserInfo keeps its previous
            // record.
            CurrentUserInfo = (Dictionary<string, string>)UserInfoList[account];
            return true;
        }

        /// <summary>
        /// 清除用户资料
        /// </summary>
        public void ClearUserInfo()
        {
            foreach (var userInfo in UserInfoList.Values)
            {
                // Each record is emptied before the map is cleared, so CurrentUserInfo, which
                // references one of these dictionaries, ends up empty too instead of keeping old
                // values.
                var d = (Dictionary<string, string>)userInfo;
                d.Clear();
            }
            UserInfoList.Clear();
        }

        /// <summary>
        /// 清除指定资金账号的用户资料
        /// </summary>
        /// <param name="account">资金账户</param>
        public void ClearUserInfo(string account)
        {
            if (UserInfoList.ContainsKey(account))
            {
                ((Dictionary<string, string>)UserInfoList[account]).Clear();
                UserInfoList.Remove(account);
            }
        }

        /// <summary>
        /// 取得下一个可用  资金帐户
        /// </summary>
        /// <returns>一个资金账户</returns>
        public string NextAccount()
        {
            for (int i = 0; i < AccountList.Count; i++)
            {
                if (CurrentUserInfo["Account"] == AccountList[i])
                {
                    // Wraps around: with AccountList [A, B, C] and current account C, i is 2 and
                    // idx is (2 + 1) % 3 = 0, returning A.
                    int idx = (i + 1) % AccountList.Count;
                    return AccountList[idx];
                }
            }
            // Reached when the current account is not in the list; with an empty AccountList this
            // index throws.
            return AccountList[0];
        }

        /// <summary>
        /// 设置Entrust令牌信息至资金账户列表信息缓存
        /// </summary>
        /// <param name="dataset">要设置的数据集</param>
        public void SetEntrustToken(WfDataSet dataset)
        {
            if (dataset.OtherInfos != null && dataset.OtherInfos.ContainsKey(Constants.ENTRUST_TOKEN))
            {
                // For the single-product login the account is taken from the first result row;
                // every other function stores the token under the user token instead.
                if (dataset.FuncNo == Define.USER_LOGIN_SINGLE_PRODUCT)
                {
                    if (dataset.Value != null)
                    {
                        // The account comes from the "Account" column of the first row, and the
                        // token is stored as text under the entrust-token field, creating the
                        // record if needed.
                        var account = dataset.Value[0]["Account"];
                        AddUserInfo(account, Constants.ENTRUST_TOKEN, dataset.OtherInfos[Constants.ENTRUST_TOKEN].ToString());
                    }
                }
                else
                {
                    // Here the user token itself is the key of the record that receives the
                    // entrust token.
                    AddUserInfo(dataset.Token.UserToken, Constants.ENTRUST_TOKEN, dataset.OtherInfos[Constants.ENTRUST_TOKEN].ToString());
                }
            }
        }
    }
}
