/*
 * Column names for holding reply rows. WfDataSet.ReadTable keys each row dictionary by the exact
 * header text of the reply, so a name here must match that text for a lookup to succeed. A column
 * the reply does not carry gives no entry in the row at all, not an empty value, so readers should
 * use TryGetValue rather than the indexer.
 */
namespace Tornenor.Base.Const
{
    /// <summary>
    /// 持仓应答行的字段名.
    /// </summary>
    public class SecuritiesField
    {
        public const string AccountCode1 = "AccountCode1";
        public const string CostPrice = "CostPrice";
        public const string CurrentAmount = "CurrentAmount";
        public const string CustomerName = "CustomerName";
        public const string EnableAmount = "EnableAmount";
        public const string FrozenAmount = "FrozenAmount";
        public const string IncomeBalance = "IncomeBalance";
        public const string IntegralCancelFrozenAmount = "IntegralCancelFrozenAmount";
        public const string IntegralFrozenAmount = "IntegralFrozenAmount";
        public const string IntegralLeftValue = "IntegralLeftValue";
        public const string IntegralShareCancelFrozenAmount = "IntegralShareCancelFrozenAmount";
        public const string IntegralShareFrozenAmount = "IntegralShareFrozenAmount";
        public const string IntegralTotalAmount = "IntegralTotalAmount";
        public const string LastPrice = "LastPrice";
        public const string MarketValue = "MarketValue";
        public const string SecurityCode = "SecurityCode";
        public const string SecurityName = "SecurityName";
    }
}
