/*
 * Forwarding side of a chain entry: it mirrors IFilter's event methods without the nextFilter
 * argument, so a filter calls it to hand an event to whatever follows.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Filter
{
    /// <summary>
    /// 把事件交给链上的下一个过滤器.
    /// </summary>
    public interface INextFilter
    {
        void ConnectTimeout(ISession session);

        void SessionCreated(ISession session);

        void SessionOpened(ISession session);

        void SessionClosed(ISession session);

        void SessionIdle(ISession session);

        void ExceptionCaught(ISession session, Exception cause);

        void MessageReceived(ISession session, IMessage message);

        void MessageSent(ISession session, IMessage message);

        void FilterWrite(ISession session, IMessage message);

        void FilterClose(ISession session);
    }
}
