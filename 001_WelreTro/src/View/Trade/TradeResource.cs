/*
 * Constants whose values are exactly their names, so the constant and its literal text give the
 * same key. The Trans_Status_ entries name transfer states and CashIn and CashOut the two
 * directions. NULL is an ordinary string key, not a null reference.
 */
namespace WelreTro.View.Trade
{
    /// <summary>
    /// 出入金界面的资源键与状态文字.
    /// </summary>
    public class TradeResource
    {
        public const string ErrorTitle = "ErrorTitle";
        public const string QUERY_CASH_INOUT = "QUERY_CASH_INOUT";
        public const string QUERY_HIS_CASH_INOUT = "QUERY_HIS_CASH_INOUT";
        public const string Trans_Status_Unknow = "Trans_Status_Unknow";
        public const string Trans_Status_Success = "Trans_Status_Success";
        public const string Trans_Status_Fail = "Trans_Status_Fail";
        public const string Trans_Status_Charg = "Trans_Status_Charg";
        public const string Trans_Status_Refund = "Trans_Status_Refund";
        public const string Trans_Status_Advist = "Trans_Status_Advist";
        public const string CashIn = "CashIn";
        public const string CashOut = "CashOut";
        public const string NULL = "NULL";
    }
}
