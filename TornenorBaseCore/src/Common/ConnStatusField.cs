/*
 * Mutable pair giving which connection kind changed and its new status.
 */
namespace Tornenor.Base.Common
{
    /// <summary>
    /// 连接状态变化的消息数据.
    /// </summary>
    public class ConnStatusField
    {
        public ConnType ConnTypeValue { get; set; }

        public ConnStatus ConnStatusValue { get; set; }
    }
}
