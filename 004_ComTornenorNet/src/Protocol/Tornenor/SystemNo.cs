/*
 * Short constants used as message system numbers, with 1 for login and 2 for heartbeat.
 */
namespace Com.Tornenor.Net.Protocol.Tornenor
{
    public class SystemNo
    {
        public const short SYSTEM = 1;
        public const short HEART_BEAT = 2;
        public const short TRADE=100;
        public const short COMMON = 101;
    }
}
