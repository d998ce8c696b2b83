/*
 * Ends the inbound side of a filter chain by handing each event to the session's handler. Outbound
 * writes and closes start here and are forwarded toward the head.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Filter.Impl
{
    public class TailFilter : Filter
    {
        public override void ConnectTimeout(INextFilter nextFilter, ISession session)
        {
            // When the session has no handler, the event is dropped without error; every inbound
            // method here follows this rule.
            if (session.Handler != null)
            {
                session.Handler.OnConnectTimeout(session);
            }
        }

        public override void SessionCreated(INextFilter nextFilter, ISession session)
        {
            if (session.Handler != null)
            {
                session.Handler.OnSessionCreated(session);
            }
        }

        public override void SessionOpened(INextFilter nextFilter, ISession session)
        {
            if (session.Handler != null)
            {
                session.Handler.OnSessionOpened(session);
            }
        }

        public override void SessionClosed(INextFilter nextFilter, ISession session)
        {
            if (session.Handler != null)
            {
                session.Handler.OnSessionClosed(session);
            }
        }

        public override void SessionIdle(INextFilter nextFilter, ISession session)
        {
            if (session.Handler != null)
            {
                session.Handler.OnSessionIdle(session);
            }
        }

        public override void ExceptionCaught(INextFilter nextFilter, ISession session, Exception cause)
        {
            // With no handler, the exception is neither delivered nor rethrown.
            if (session.Handler != null)
            {
                session.Handler.OnExceptionCaught(session, cause);
            }
        }

        public override void MessageReceived(INextFilter nextFilter, ISession session, IMessage message)
        {
            if (session.Handler != null)
            {
                session.Handler.OnMessageReceived(session, message);
            }
        }

        public override void MessageSent(INextFilter nextFilter, ISession session, IMessage message)
        {
            if (session.Handler != null)
            {
                session.Handler.OnMessageSent(session, message);
            }
        }

        public override void FilterWrite(INextFilter nextFilter, ISession session, IMessage message)
        {
            // The tail's NextFilter sends writes to the entry before the tail.
            nextFilter.FilterWrite(session, message);
        }

        public override void FilterClose(INextFilter nextFilter, ISession session)
        {
            nextFilter.FilterClose(session);
        }
    }
}
