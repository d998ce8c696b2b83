/*
 * Protocol constants. The CYCLE values are the protocol's codes for each bar period, so they are
 * not ordered by period length.
 */
namespace Tornenor.Base.API
{
    /// <summary>
    /// 行情协议接口常量.
    /// </summary>
    public class CAPIInterface
    {
        /// <summary>
        /// K线周期, 取协议中的周期值.
        /// </summary>
        public enum CYCLE
        {
            CYCLE_1MIN = 0xC0,
            CYCLE_5MIN = 0x30,
            CYCLE_15MIN = 0x40,
            CYCLE_30MIN = 0x50,
            CYCLE_60MIN = 0x60,
            CYCLE_DAY = 0x10,
            CYCLE_WEEK = 0x80,
            CYCLE_MONTH = 0x90
        }
    }
}
