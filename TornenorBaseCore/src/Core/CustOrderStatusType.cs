namespace Tornenor.Base.Core
{
    /// <summary>
    /// 配送单状态, 即服务器的审批码: 未申请为空, 已申请待审批为 D.
    /// </summary>
    public class CustOrderStatusType
    {
        public const string sNew = "";
        public const string sDelivered = "D";
    }
}
