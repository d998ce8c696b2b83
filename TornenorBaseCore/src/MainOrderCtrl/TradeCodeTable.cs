/*
 * Names of code-table columns for bank and money type in cash transfer reply rows.
 */
namespace MainOrderCtrl
{
    /// <summary>
    /// 出入金应答行中的代码表字段名.
    /// </summary>
    public class TradeCodeTable
    {
        public const string BANK = "BANK";
        public const string MONEY_TYPE = "MONEY_TYPE";
    }
}
