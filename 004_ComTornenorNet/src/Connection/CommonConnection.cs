/*
 * Builds a client connection that logs in when its session opens, answers server heartbeats, and
 * queues user messages. The constructor prepares one login message and one heartbeat message, then
 * adds a nested filter to the end of the filter chain. On session open that filter writes the
 * login. A SYSTEM reply makes it raise session-created on the whole chain, and that handler writes
 * every message the session's PollMessage yields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Filter.Impl;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Protocol.Tornenor;

namespace Com.Tornenor.Net.Connection
{
    public class CommonConnection : NetClient
    {
        IMessage loginMessage;
        IMessage heartBeatMessage;
        IMessagePack messagePack;
        /// <summary>
        /// Messages from PrePutMessage wait here in first-in, first-out order; being concurrent, it
        /// can be filled and drained from different threads.
        /// </summary>
        private ConcurrentQueue<IMessage> UserPendingMsg = new ConcurrentQueue<IMessage>();
        public CommonConnection(ServerConfig config, String serverName, String siteName)
            : base(config, serverName, siteName)
        {
            messagePack = new WfMessagePack();
            WfMessage loginMsg = new WfMessage();
            loginMsg.SystemNo = (short)SystemNo.SYSTEM;
            loginMsg.EventType = (byte)0;

            WfMessageUnit unit = new WfMessageUnit();
            Dictionary<string, string> oneMegData = new Dictionary<string, string>();
            oneMegData["clientVersion"] = "v1.2.3";
            oneMegData["clientType"] = "WindowsPC";
            // The property initializer for SessionId runs before this constructor body, so the
            // login unit carries the generated id.
            if (this.SessionId != null)
            {
                unit.SessionId = this.SessionId;
            }
            unit.FuncNo = "login";
            unit.Data = oneMegData;
            loginMsg.MessageUnits.Add(unit);

            this.loginMessage  = loginMsg;

            //心跳消息
            WfMessage heartbeatMsg = new WfMessage();
            heartbeatMsg.EventType = (byte)1;
            heartbeatMsg.SystemNo = (short)SystemNo.HEART_BEAT;
            this.heartBeatMessage = heartbeatMsg;
            FilterChain.AddLast("SystemFilter-" + Guid.NewGuid().ToString("D"), new TradeFilter(this));
        }

        /// <summary>
        /// Thirty-two hex digits with no hyphens ('N' format); it is fixed for the connection's
        /// lifetime because the private setter is never called here.
        /// </summary>
        public string SessionId { get; private set; } = Guid.NewGuid().ToString("N");

        public override IMessagePack MessagePack
        {
            get { return messagePack; }
        }


        public override void PrePutMessage(IMessage msg)
        {
            UserPendingMsg.Enqueue(msg);
        }

        public override IMessage PollMessage()
        {
            IMessage msg = null;
            // A null return means nothing is pending.
            if (UserPendingMsg.Count > 0 && UserPendingMsg.TryDequeue(out msg))
            {
                return msg;
            }
            return null;
        }
        class TradeFilter : Com.Tornenor.Net.Filter.Impl.Filter
        {
            CommonConnection tradeConnection;

            public TradeFilter(CommonConnection tradeConnection)
            {
                this.tradeConnection = tradeConnection;
            }

            /// <summary>
            /// The login is written before the event is passed on to later filters.
            /// </summary>
            public override void SessionOpened(Filter.INextFilter nextFilter, ISession session)
            {
                //发送登陆
                tradeConnection.Write(tradeConnection.loginMessage);
                base.SessionOpened(nextFilter, session);
            }

            /// <summary>
            /// SYSTEM replies and heartbeats are consumed here and not forwarded; other WfMessages
            /// and non-WfMessages go to the next filter.
            /// </summary>
            public override void MessageReceived(Filter.INextFilter nextFilter, ISession session, IMessage message)
            {
                if (message is WfMessage)
                {
                    WfMessage protocol = message as WfMessage;
                    switch (protocol.SystemNo)
                    {
                        case SystemNo.SYSTEM:
                            {
                                // The SYSTEM reply counts as the session being ready; raising
                                // session-created on the chain runs SessionCreated below.
                                tradeConnection.FilterChain.OnSessionCreated();
                                return;
                            }
                        case SystemNo.HEART_BEAT:
                            {
                                tradeConnection.Write(tradeConnection.heartBeatMessage);
                                return;
                            }
                    }
                }
                nextFilter.MessageReceived(session, message);
            }
            public override void SessionCreated(Filter.INextFilter nextFilter, ISession session)
            {
                ///补发之前发生错误的用户请求
                for (IMessage msg = session.PollMessage(); msg != null; msg = session.PollMessage())
                {
                    session.Write(msg);
                }
                base.SessionCreated(nextFilter, session);
            }
        }
    }
}
