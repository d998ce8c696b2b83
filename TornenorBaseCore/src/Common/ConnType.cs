/*
 * Connection kinds carried by ConnStatusField to say which link changed.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 连接种类.
    /// </summary>
    public enum ConnType
    {
        ConnTrade,
        ConnCommon,
        ConnQuoteSp
    }
}
