/*
 * Currency type codes; the values are words rather than the constant names.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 币种代码.
    /// </summary>
    public class FXConstant
    {
        public const string FX_MONEYTYPE_RMB = "yuan";
        public const string FX_MONEYTYPE_USD = "dollar";
    }
}
