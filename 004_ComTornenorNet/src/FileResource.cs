using System;
using System.IO;

namespace Com.Tornenor.Net
{
    /// <summary>
    /// SSL 证书: 程序目录下的 client.pfx (客户端证书) 和 clientTrust.pfx (信任证书), 不存在时为 null.
    /// </summary>
    public static class FileResource
    {
        public static byte[] client
        {
            get { return Read("client.pfx"); }
        }

        public static byte[] clientTrust
        {
            get { return Read("clientTrust.pfx"); }
        }

        private static byte[] Read(string name)
        {
            var file = Path.Combine(AppContext.BaseDirectory, name);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }
}
