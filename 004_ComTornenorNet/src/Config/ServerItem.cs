/*
 * Holds one server's settings: its name, the quote server's login pair and its sites.
 */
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
        /// 行情服务器的登录用户和密码.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public List<SiteItem> Sites { get; set; }
    }
}
