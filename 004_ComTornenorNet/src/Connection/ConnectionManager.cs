/*
 * Keeps at most one session per server name in a lazily created singleton that loads the server
 * config once. GetSession returns the held session when it fits the request; when create is set,
 * it builds a session for the resolved site, stores it, and closes the replaced one outside the
 * lock. CreateUnmanagedSession builds sessions without storing them and picks the connection class
 * by server name.
 */
using System.Collections.Generic;
using Com.Tornenor.Net.Config;

namespace Com.Tornenor.Net.Connection
{
    /// <summary>
    /// 按服务器名称管理会话, 每个服务器同时只有一个会话.
    /// </summary>
    public class ConnectionManager
    {
        private static readonly object LOCKED = new object();
        private static ConnectionManager _instance;

        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();

        private ConnectionManager()
        {
            // The config is read only here, so later changes to the file are not seen by this
            // instance.
            Config = ServerConfig.Load();
        }

        public static ConnectionManager Instance()
        {
            if (_instance == null)
            {
                // The outer check skips locking once the instance exists, and the inner check
                // stops two threads that both saw null from each constructing one.
                lock (LOCKED)
                {
                    if (_instance == null)
                    {
                        _instance = new ConnectionManager();
                    }
                }
            }
            return _instance;
        }

        public ServerConfig Config { get; private set; }

        /// <summary>
        /// 取服务器的会话. site 为空表示当前站点(没有会话时为第一个站点), 不在列表中的站点名按第一个站点.
        /// create 为 true 时, 没有该站点的会话就新建, 新站点的会话替换旧会话; 为 false 时只返回已有的会话.
        /// </summary>
        public ISession GetSession(string server, string site = "", bool create = false)
        {
            Session old;
            Session session;
            lock (_sessions)
            {
                _sessions.TryGetValue(server, out old);
                // An empty site accepts whatever site the held session already uses.
                if (old != null && (string.IsNullOrEmpty(site) || old.SiteName == site))
                {
                    return old;
                }
                var siteItem = Config.GetSite(server, site);
                if (!create || siteItem == null)
                {
                    return null;
                }
                // Unknown names resolve to the first site. Example: a session held on A and a
                // request for unknown "X" resolves to A, so the held session is returned instead
                // of being rebuilt.
                if (old != null && old.SiteName == siteItem.SiteName)
                {
                    return old;
                }
                session = CreateUnmanagedSession(server, siteItem.SiteName) as Session;
                _sessions[server] = session;
            }
            // The old session is already out of the map, so closing it after the lock is released
            // keeps a slow close from blocking other callers.
            if (old != null)
            {
                old.Close();
            }
            return session;
        }

        /// <summary>
        /// 新建一个不受管理的会话; 服务器不在列表中时返回 null.
        /// </summary>
        public ISession CreateUnmanagedSession(string server, string site)
        {
            if (Config.GetSite(server, site) == null)
            {
                return null;
            }
            // Any other name, including Trade and Common, gets a CommonConnection.
            switch (server)
            {
                case ServerName.Quote:
                    return new QuoteConnection(Config, server, site);
                case ServerName.QuoteSp:
                    return new SpConnection(Config, server, site);
                default:
                    return new CommonConnection(Config, server, site);
            }
        }
    }
}
