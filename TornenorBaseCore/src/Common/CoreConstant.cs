/*
 * Order direction as string codes, kept separate from the BuyOrSell enum.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 委托方向代码.
    /// </summary>
    public class CoreConstant
    {
        public const string EntrustBsBuy = "1";
        public const string EntrustBsSell = "2";
    }
}
