/*
 * Defines one stage of a chain: four hooks run around adding the stage to a chain and removing it,
 * and there is one method for each session event. Every event method receives the INextFilter that
 * passes the event on, so a filter that does not call it stops the event at that stage.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Filter
{
    /// <summary>
    /// 过滤器.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// The Pre and Post pairs let a filter act both before and after it joins or leaves a
        /// chain.
        /// </summary>
        void OnPreAdd(IFilterChain parent, string name, INextFilter nextFilter);

        void OnPostAdd(IFilterChain parent, string name, INextFilter nextFilter);

        void OnPreRemove(IFilterChain parent, string name, INextFilter nextFilter);

        void OnPostRemove(IFilterChain parent, string name, INextFilter nextFilter);

        void ConnectTimeout(INextFilter nextFilter, ISession session);

        void SessionCreated(INextFilter nextFilter, ISession session);

        void SessionOpened(INextFilter nextFilter, ISession session);

        void SessionClosed(INextFilter nextFilter, ISession session);

        void SessionIdle(INextFilter nextFilter, ISession session);

        void ExceptionCaught(INextFilter nextFilter, ISession session, Exception cause);

        void MessageReceived(INextFilter nextFilter, ISession session, IMessage message);

        void MessageSent(INextFilter nextFilter, ISession session, IMessage message);

        void FilterWrite(INextFilter nextFilter, ISession session, IMessage message);

        void FilterClose(INextFilter nextFilter, ISession session);
    }
}
