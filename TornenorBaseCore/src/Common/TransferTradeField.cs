namespace Tornenor.Base.Common
{
    /// <summary>
    /// 转账相关的用户信息字段名.
    /// </summary>
    public class TransferTradeField
    {
        public const string THIRD_SYSTEM_ID = "THIRD_SYSTEM_ID";
    }
}
