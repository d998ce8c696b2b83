/*
 * Account field names in the login user info. FundAcc has the same CLIENT_ID value as
 * TransferTradeField.THIRD_SYSTEM_ID.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 登录用户信息中的账户字段名.
    /// </summary>
    public class XConstants
    {
        public const string AccountType = "AccountType";
        public const string FundAcc = "CLIENT_ID";
        public const string Uid = "Account";
    }
}
