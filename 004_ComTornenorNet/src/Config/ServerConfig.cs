/*
 * Loads the server list from a JSON file in the application's base directory and answers lookups
 * by server name and site name. A missing file, or JSON that deserializes to null, gives an empty
 * config rather than null, so callers can always query it. GetSite builds on GetServer and falls
 * back to the server's first site.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Com.Tornenor.Net.Config
{
    /// <summary>
    /// 服务器列表, 读自程序目录下的 ServerConfig.json.
    /// </summary>
    public class ServerConfig
    {
        public const string FILE_NAME = "ServerConfig.json";

        public ServerConfig()
        {
            Servers = new List<ServerItem>();
        }

        public List<ServerItem> Servers { get; set; }

        public static ServerConfig Load()
        {
            var file = Path.Combine(AppContext.BaseDirectory, FILE_NAME);
            if (!File.Exists(file))
            {
                return new ServerConfig();
            }
            return JsonConvert.DeserializeObject<ServerConfig>(File.ReadAllText(file)) ?? new ServerConfig();
        }

        public ServerItem GetServer(string serverName)
        {
            // Servers can be set to null by the JSON, so it is checked first, and null entries are
            // skipped; when names repeat, the first match wins.
            return Servers == null ? null : Servers.FirstOrDefault(s => s != null && s.ServerName == serverName);
        }

        /// <summary>
        /// 按名称取站点; 名称为空或不存在时取第一个站点.
        /// </summary>
        public SiteItem GetSite(string serverName, string siteName)
        {
            var server = GetServer(serverName);
            if (server == null || server.Sites == null)
            {
                return null;
            }
            // Example: with sites A and B, a siteName of "C" or "" returns A; an empty Sites list
            // returns null.
            return server.Sites.FirstOrDefault(s => s.SiteName == siteName) ?? server.Sites.FirstOrDefault();
        }
    }
}
