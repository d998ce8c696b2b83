namespace Tornenor.Base.Common
{
    /// <summary>
    /// 币种代码.
    /// </summary>
    public class FXConstant
    {
        public const string FX_MONEYTYPE_RMB = "FX_MONEYTYPE_RMB";
        public const string FX_MONEYTYPE_USD = "FX_MONEYTYPE_USD";
    }
}
