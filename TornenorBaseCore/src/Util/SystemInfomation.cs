/*
 * Gives runtime environment details through a lazily created singleton. GetInstance uses
 * double-checked locking on a private object, so concurrent first calls create just one instance.
 * GetOSVersion returns RuntimeInformation's OS description with surrounding whitespace trimmed.
 */
using System.Runtime.InteropServices;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 运行环境信息.
    /// </summary>
    public class SystemInfomation
    {
        private static SystemInfomation _instance;
        private static readonly object Locked = new object();

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private SystemInfomation()
        {
        }

        public static SystemInfomation GetInstance()
        {
            if (_instance == null)
            {
                lock (Locked)
                {
                    if (_instance == null)
                    {
                        _instance = new SystemInfomation();
                    }
                }
            }
            return _instance;
        }

        /// <summary>
        /// 操作系统名称和版本, 如 "Microsoft Windows 10.0.19045".
        /// </summary>
        public string GetOSVersion()
        {
            return RuntimeInformation.OSDescription.Trim();
        }
    }
}
