namespace Tornenor.Base.Core
{
    /// <summary>
    /// 配送单状态.
    /// </summary>
    public class CustOrderStatusType
    {
        public const string sNew = "sNew";
        public const string sDelivered = "sDelivered";
    }
}
