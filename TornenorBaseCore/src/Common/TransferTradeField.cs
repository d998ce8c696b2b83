namespace Tornenor.Base.Common
{
    /// <summary>
    /// 转账相关的用户信息字段名; 第三方系统账号即登录应答的 CLIENT_ID.
    /// </summary>
    public class TransferTradeField
    {
        public const string THIRD_SYSTEM_ID = "CLIENT_ID";
    }
}
