/*
 * Holds one order attribute value string equal to its constant name.
 */
namespace Tornenor.Base.Order
{
    /// <summary>
    /// 委托属性值.
    /// </summary>
    public class PublicResource
    {
        public const string IsForeignExchange = "IsForeignExchange";
    }
}
