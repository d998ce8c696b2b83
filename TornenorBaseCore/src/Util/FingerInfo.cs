/*
 * Returns a device identifier: it picks the first network interface that is not loopback, is up
 * and has a non-empty physical address, and formats that address. When no interface qualifies, or
 * enumeration throws a NetworkInformationException (logged as a warning), it returns the machine
 * name.
 */
using System.Linq;
using System.Net.NetworkInformation;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// 本机设备标识: 第一块在用的非回环网卡的 MAC 地址, 取不到时用计算机名.
    /// </summary>
    public static class FingerInfo
    {
        public static string Value()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up)
                    .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);
                if (nic != null)
                {
                    // Each byte becomes two uppercase hex digits joined by dashes, so a six-byte
                    // address gives a 17-character string such as 0A-1B-2C-3D-4E-5F.
                    return string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                }
            }
            catch (NetworkInformationException ex)
            {
                WfLogger.Warn(ex);
            }
            return System.Environment.MachineName;
        }
    }
}
