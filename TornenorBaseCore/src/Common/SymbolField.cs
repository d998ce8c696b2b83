/*
 * A message payload carrying one settable security code and nothing else.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 携带证券代码的消息数据.
    /// </summary>
    public class SymbolField
    {
        public string Symbol { get; set; }
    }
}
