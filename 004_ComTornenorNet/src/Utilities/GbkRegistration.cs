/*
 * Registers the code-page encoding provider when the module loads, so the GBK lookups in the
 * buffer, DES and ini helpers resolve.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace Com.Tornenor.Net.Utilities
{
    /// <summary>
    /// 报文文本使用 GBK; 程序集加载时注册代码页编码, 使 Encoding.GetEncoding("GBK") 可用.
    /// </summary>
    internal static class GbkRegistration
    {
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Register()
        {
            // Without this provider, .NET Core runtimes do not know GBK, and GetEncoding throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
#pragma warning restore CA2255
    }
}
