namespace Com.Tornenor.Net.Protocol.Quote
{
    /// <summary>
    /// 市场常量.
    /// </summary>
    public class ServerConstant
    {
        /// <summary>
        /// 初始化的默认市场.
        /// </summary>
        public const ushort BASE_STOCK_INITIALIZE = 0x1000;

        /// <summary>
        /// 自选代码排名.
        /// </summary>
        public const ushort CUST_REPORT_BASE_MY = 0x0800;
    }
}
