/*
 * Holds the state that every connection type shares and turns handler callbacks into public
 * events. The constructor resolves the site from the config, applies default timeouts and builds a
 * FilterChain bound to this session, which is also its own ISessionHandler. Subclasses supply
 * Connect, Close, Write and the message methods. Setting IsConnected mirrors the flag to the site
 * and starts or stops a one-second timer. That timer's CheckIdle calls FilterChain.OnSessionIdle
 * after IdleTime milliseconds without I/O. Attributes live in a concurrent dictionary, so several
 * threads may use them at once.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Filter.Impl;
using Com.Tornenor.Net.Handler;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net
{
    /// <summary>
    /// 会话基类: 站点, 属性, 过滤链, 超时, 流量统计和空闲检测. 过滤链末端的事件在这里变成 ISession 的事件.
    /// </summary>
    public abstract class Session : ISession, ISessionHandler
    {
        /// <summary>
        /// Timer interval in milliseconds. Idle is checked once a second, so an idle call can come
        /// up to a second after IdleTime has passed.
        /// </summary>
        private const int IdleCheckPeriod = 1000;

        /// <summary>
        /// Per-session key/value store; it is concurrent, so GetAttribute and SetAttribute take no
        /// lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _attributes = new ConcurrentDictionary<string, object>();
        private readonly object _timerLocked = new object();
        private SiteItem _siteItem;
        private string _host;
        private int _port;
        private bool _isConnected;
        private Timer _idleTimer;
        /// <summary>
        /// Time of the last idle call, in the same milliseconds as LastIoTime.
        /// </summary>
        private ulong _lastIdleTime;

        public event EventHandler<NetEventArgs> ConnectTimeout;
        public event EventHandler<NetEventArgs> Created;
        public event EventHandler<NetEventArgs> Opened;
        public event EventHandler<NetEventArgs> Closed;
        public event EventHandler<NetEventArgs> ExceptionCaught;
        public event EventHandler<NetEventArgs> MessageReceived;

        protected Session(ServerConfig config, string serverName, string siteName)
        {
            Config = config;
            ServerName = serverName;
            // GetSite may return null. In that case SiteName falls back to the name passed in, and
            // _host and _port keep their defaults until SiteItem is set.
            SiteItem = config.GetSite(serverName, siteName);
            SiteName = SiteItem != null ? SiteItem.SiteName : siteName;
            OpenTimeout = 5000;
            IoTimeout = 30000;
            IdleTime = 15000;
            LocalEndPoint = new IPEndPoint(IPAddress.Any, 0);
            // Handler points back at this object, whose ISessionHandler members raise the public
            // events.
            Handler = this;
            FilterChain = new FilterChain(this);
        }

        public ServerConfig Config { get; private set; }

        public string ServerName { get; private set; }

        public string SiteName { get; private set; }

        /// <summary>
        /// 连接状态同步到站点; 设为 null 的会话不再更新站点状态, 但仍连接原地址.
        /// </summary>
        public SiteItem SiteItem
        {
            get { return _siteItem; }
            // Copies host, port and the SSL flag from a non-null site. Null only detaches the site
            // and leaves the previous address in place.
            set
            {
                _siteItem = value;
                if (value != null)
                {
                    _host = value.Host;
                    _port = value.Port;
                    IsSslEnabled = value.IsSslEnabled;
                }
            }
        }

        public ISessionHandler Handler { get; private set; }

        public FilterChain FilterChain { get; private set; }

        public bool IsConnecting { get; set; }

        public bool IsConnected
        {
            get { return _isConnected; }
            protected set
            {
                _isConnected = value;
                var site = _siteItem;
                if (site != null)
                {
                    site.IsConnected = value;
                }
                // Every set disposes any running timer under _timerLocked, so at most one idle
                // timer exists; setting true again restarts it.
                lock (_timerLocked)
                {
                    if (_idleTimer != null)
                    {
                        _idleTimer.Dispose();
                        _idleTimer = null;
                    }
                    if (value)
                    {
                        // The reset makes the idle clock count only from LastIoTime after a
                        // reconnect.
                        _lastIdleTime = 0;
                        _idleTimer = new Timer(CheckIdle, null, IdleCheckPeriod, IdleCheckPeriod);
                    }
                }
            }
        }

        public bool IsSslEnabled { get; set; }

        public IPEndPoint RemoteEndPoint
        {
            // Resolved on every read. A literal address is used as it is; otherwise DNS is queried
            // and the first IPv4 address is preferred, falling back to the first address of any
            // family. An empty result makes First throw.
            get
            {
                IPAddress address;
                if (!IPAddress.TryParse(_host, out address))
                {
                    var addresses = Dns.GetHostAddresses(_host);
                    address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.First();
                }
                return new IPEndPoint(address, _port);
            }
        }

        public EndPoint LocalEndPoint { get; set; }

        /// <summary>
        /// 连接超时, 毫秒.
        /// </summary>
        public int OpenTimeout { get; set; }

        /// <summary>
        /// 读写超时, 毫秒.
        /// </summary>
        public int IoTimeout { get; set; }

        /// <summary>
        /// 无读写超过该时长(毫秒)即触发 SessionIdle; 0 为不检测.
        /// </summary>
        public int IdleTime { get; set; }

        public ulong ReadBytes { get; set; }

        public ulong WrittenBytes { get; set; }

        public ulong LastIoTime { get; set; }

        public ulong LastReadTime { get; set; }

        public ulong LastWriteTime { get; set; }

        public abstract void Connect();

        public abstract void Close();

        public abstract void Write(IMessage message);

        public abstract void PrePutMessage(IMessage message);

        public abstract IMessage PollMessage();

        public object GetAttribute(string key)
        {
            // A missing key and a stored null both return null.
            object value;
            return _attributes.TryGetValue(key, out value) ? value : null;
        }

        public void SetAttribute(string key, object value)
        {
            _attributes[key] = value;
        }

        /// <summary>
        /// Runs on a thread-pool timer thread every second while the timer exists.
        /// </summary>
        private void CheckIdle(object state)
        {
            if (!IsConnected || IdleTime <= 0)
            {
                return;
            }
            var now = DateTime.Now.InMilliseconds();
            // Taking the later of LastIoTime and the last idle call makes idle fire once per
            // IdleTime of silence, not on every tick.
            var last = Math.Max(LastIoTime, _lastIdleTime);
            // Example: IdleTime is 15000 and the last I/O was at 100000 ms. The first check at or
            // after 115000 fires and records that time, and the next fires no earlier than 130000
            // unless I/O moves LastIoTime.
            if (now >= last + (ulong)IdleTime)
            {
                _lastIdleTime = now;
                FilterChain.OnSessionIdle();
            }
        }

        /// <summary>
        /// With no subscribers the delegate is null. The handler arrives as a parameter, so a
        /// concurrent unsubscribe cannot null it between the check and the call.
        /// </summary>
        private void Raise(EventHandler<NetEventArgs> handler, NetEventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        void ISessionHandler.OnConnectTimeout(ISession session)
        {
            Raise(ConnectTimeout, new NetEventArgs(session));
        }

        void ISessionHandler.OnSessionCreated(ISession session)
        {
            Raise(Created, new NetEventArgs(session));
        }

        void ISessionHandler.OnSessionOpened(ISession session)
        {
            Raise(Opened, new NetEventArgs(session));
        }

        void ISessionHandler.OnSessionClosed(ISession session)
        {
            Raise(Closed, new NetEventArgs(session));
        }

        /// <summary>
        /// No public event exists for idle or for sent messages, so these two callbacks stop here.
        /// </summary>
        void ISessionHandler.OnSessionIdle(ISession session)
        {
        }

        void ISessionHandler.OnExceptionCaught(ISession session, Exception cause)
        {
            Raise(ExceptionCaught, new NetEventArgs(session, cause));
        }

        void ISessionHandler.OnMessageReceived(ISession session, IMessage message)
        {
            Raise(MessageReceived, new NetEventArgs(session, message));
        }

        void ISessionHandler.OnMessageSent(ISession session, IMessage message)
        {
        }

        /// <summary>
        /// Uses the site's ToString; with no site the result is the server name and a dash.
        /// </summary>
        public override string ToString()
        {
            return ServerName + "-" + _siteItem;
        }
    }
}
