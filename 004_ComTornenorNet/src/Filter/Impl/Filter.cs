/*
 * Pass-through base for filters: the chain hooks do nothing, and each event method forwards its
 * arguments unchanged to nextFilter. Subclasses override only the events they handle and call the
 * base method, or nextFilter directly, to keep the event moving. Returning without forwarding ends
 * the event at that filter.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Filter.Impl
{
    /// <summary>
    /// 过滤器基类: 每个事件原样交给下一个过滤器.
    /// </summary>
    public abstract class Filter : IFilter
    {
        /// <summary>
        /// These hooks are empty by default, so a filter needs no setup or teardown when it joins
        /// or leaves a chain unless it overrides them.
        /// </summary>
        public virtual void OnPreAdd(IFilterChain parent, string name, INextFilter nextFilter)
        {
        }

        public virtual void OnPostAdd(IFilterChain parent, string name, INextFilter nextFilter)
        {
        }

        public virtual void OnPreRemove(IFilterChain parent, string name, INextFilter nextFilter)
        {
        }

        public virtual void OnPostRemove(IFilterChain parent, string name, INextFilter nextFilter)
        {
        }

        /// <summary>
        /// Each forwarding method passes the same session and arguments, so a chain made only of
        /// these base filters delivers every event unchanged to its end.
        /// </summary>
        public virtual void ConnectTimeout(INextFilter nextFilter, ISession session)
        {
            nextFilter.ConnectTimeout(session);
        }

        public virtual void SessionCreated(INextFilter nextFilter, ISession session)
        {
            nextFilter.SessionCreated(session);
        }

        public virtual void SessionOpened(INextFilter nextFilter, ISession session)
        {
            nextFilter.SessionOpened(session);
        }

        public virtual void SessionClosed(INextFilter nextFilter, ISession session)
        {
            nextFilter.SessionClosed(session);
        }

        public virtual void SessionIdle(INextFilter nextFilter, ISession session)
        {
            nextFilter.SessionIdle(session);
        }

        public virtual void ExceptionCaught(INextFilter nextFilter, ISession session, Exception cause)
        {
            nextFilter.ExceptionCaught(session, cause);
        }

        public virtual void MessageReceived(INextFilter nextFilter, ISession session, IMessage message)
        {
            nextFilter.MessageReceived(session, message);
        }

        public virtual void MessageSent(INextFilter nextFilter, ISession session, IMessage message)
        {
            nextFilter.MessageSent(session, message);
        }

        public virtual void FilterWrite(INextFilter nextFilter, ISession session, IMessage message)
        {
            nextFilter.FilterWrite(session, message);
        }

        /// <summary>
        /// Like the other methods, it adds no behavior of its own, so closing is left entirely to
        /// later stages.
        /// </summary>
        public virtual void FilterClose(INextFilter nextFilter, ISession session)
        {
            nextFilter.FilterClose(session);
        }
    }
}
