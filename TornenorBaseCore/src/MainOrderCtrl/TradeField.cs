/*
 * Column names of cash transfer reply rows, matched against reply header text. A name missing from
 * the header gives no entry in a row.
 */
namespace MainOrderCtrl
{
    /// <summary>
    /// 出入金应答行的字段名.
    /// </summary>
    public class TradeField
    {
        public const string OPERATE_TIME = "OPERATE_TIME";
        public const string TRADE_VOUCHER_NO = "TRADE_VOUCHER_NO";
        public const string TRANS_BALANCE = "TRANS_BALANCE";
        public const string TRANS_CASH = "TRANS_CASH";
        public const string TRANS_DIRECT = "TRANS_DIRECT";
        public const string TRANS_STATUS = "TRANS_STATUS";
        public const string TRANS_TIME = "TRANS_TIME";
        public const string TRANS_TYPE = "TRANS_TYPE";
    }
}
