/*
 * Opens the trade, common and both quote sessions in that fixed order through abstract hooks. Each
 * hook is called without a session, so the subclass picks its default.
 */
using Com.Tornenor.Net;
using Tornenor.Base.Util;

namespace Tornenor.Base.API
{
    /// <summary>
    /// 通讯中心的基类: Init 依次打开交易, 公共和两个行情会话, 打开方式由子类决定.
    /// </summary>
    public abstract class AbstractComm
    {
        public void Init()
        {
            InitTrade();
            InitCommon();
            InitQuote();
            InitQuoteSp();
        }

        /// <summary>
        /// session 为 null 时由子类取默认会话.
        /// </summary>
        public abstract void InitTrade(ISession session = null);

        public abstract void InitCommon(ISession session = null);

        public abstract void InitQuote(ISession session = null);

        public abstract void InitQuoteSp(ISession session = null);

        /// <summary>
        /// 记录会话的连接信息, 前缀为 [服务器名-站点名].
        /// </summary>
        protected void PrintConnInfo(NetClient session, string message)
        {
            // Without a session the message is logged with no prefix; server A and site B give
            // "[A-B] message".
            if (session == null)
            {
                PrintConnInfo(message);
                return;
            }
            PrintConnInfo("[" + session.ServerName + "-" + session.SiteName + "] " + message);
        }

        protected void PrintConnInfo(string message)
        {
            // All connection details are logged at warning level.
            WfLogger.Warn(message);
        }
    }
}
