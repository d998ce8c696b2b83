/*
 * Server-name constants used as lookup keys; ConnectionManager picks a connection type by matching
 * Quote and QuoteSp.
 */
namespace Com.Tornenor.Net.Config
{
    /// <summary>
    /// 服务器名称, 与服务器列表中的 ServerName 一致.
    /// </summary>
    public class ServerName
    {
        public const string Trade = "artwork_trade";
        public const string Common = "artwork_common";
        public const string Quote = "artwork_quote";
        public const string QuoteSp = "artwork_quote_sp";
    }
}
