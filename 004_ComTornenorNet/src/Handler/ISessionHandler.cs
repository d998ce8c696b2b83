/*
 * Receives session events after they pass the filter chain. It has one method for each event of
 * INextFilter except FilterWrite and FilterClose, so writes and closes never reach it.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Handler
{
    /// <summary>
    /// 过滤链末端的会话事件处理.
    /// </summary>
    public interface ISessionHandler
    {
        void OnConnectTimeout(ISession session);

        void OnSessionCreated(ISession session);

        void OnSessionOpened(ISession session);

        void OnSessionClosed(ISession session);

        void OnSessionIdle(ISession session);

        void OnExceptionCaught(ISession session, Exception cause);

        void OnMessageReceived(ISession session, IMessage message);

        void OnMessageSent(ISession session, IMessage message);
    }
}
