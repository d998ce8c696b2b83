using System.Collections.Generic;

namespace Com.Tornenor.Net.Config
{
    /// <summary>
    /// 一个服务器及其站点.
    /// </summary>
    public class ServerItem
    {
        public string ServerName { get; set; }

        /// <summary>
        /// May be null after loading; GetSite then returns null for this server.
        /// </summary>
        public List<SiteItem> Sites { get; set; }
    }
}
