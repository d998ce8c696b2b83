/*
 * Opens a quote session and keeps it alive. The constructor builds one login request from the
 * named server's user and encoded password, then adds QuoteFilter to the filter chain. The filter
 * writes that login whenever a session opens, writes a fixed two-byte buffer when the session goes
 * idle, and unpacks incoming quote messages. A successful login answer resends the most recently
 * sent subscription request and then raises session-created on the chain. The filter's send and
 * receive hooks share subscription state through _subscribeMessage.
 */
using System;
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Filter;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Handler;
using Com.Tornenor.Net.Message.Quote;
using Com.Tornenor.Net.Filter.Impl;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Protocol.Quote;

using Com.Tornenor.Net.Protocol.Quote.Login;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Connection
{
    public class QuoteConnection : NetClient
    {
        /// <summary>
        /// Built once here and written again on every session open, so a reconnect logs in with the
        /// same request.
        /// </summary>
        private readonly IMessage _loginMessage;
        private readonly IMessagePack _messagePack;
        private readonly IMessagePack _quotePack;

        /// <summary>
        /// Holds the last sent AskData whose head type is 0x0a01 and that has at least one request.
        /// It is null until one is sent, or after one with no requests is sent.
        /// </summary>
        private IMessage _subscribeMessage;

        public QuoteConnection(ServerConfig config, string serverName, string siteName) : base(config, serverName, siteName)
        {

            DataHead head = new DataHead(0x0102){Operator = 8};
            AskData askData = new AskData(head);
            ServerItem server = config.GetServer(serverName);
            LoginRequest request = new LoginRequest();
            request.User = server.User;
            request.Password = new HsDes().encode(server.Password);

            askData.AddRequest(request);
            // The size is computed after the request is added so that it covers the login body.
            askData.CalculateSize();
            _loginMessage = askData;

            // Outgoing packing goes through MessagePack, which returns _quotePack, while
            // _messagePack is used only to unpack received QuoteMessage objects.
            _quotePack = new QuotePack {IsEncrypt = true};

            _messagePack = new QuoteMessagePack{IsEncrypt = true};

            // The GUID suffix gives each added filter a distinct name in the chain.
            FilterChain.AddLast("SystemFilter-" + Guid.NewGuid().ToString("D"), new QuoteFilter(this));
        }

       
        public override IMessagePack MessagePack { get { return _quotePack; } }

        public override void PrePutMessage(IMessage msg)
        {
 
        }

        public override IMessage PollMessage()
        {
            return null;
        }

        class QuoteFilter : Com.Tornenor.Net.Filter.Impl.Filter
        {
            private readonly QuoteConnection _quoteConnection;
            private readonly byte[] _heartBeatBuffer = new[] { (byte)0xCC, (byte)0xCC };
            public QuoteFilter(QuoteConnection quoteConnection)
            {
                _quoteConnection = quoteConnection;
            }

            public override void SessionOpened(INextFilter nextFilter, ISession session)
            {
                // The login is written before later filters see the open event.
                _quoteConnection.Write(_quoteConnection._loginMessage);
                
                base.SessionOpened(nextFilter, session);
            }

            public override void SessionIdle(INextFilter nextFilter, ISession session)
            {
                session.Write(new BufferMessage(_heartBeatBuffer, 0));
                base.SessionIdle(nextFilter, session);
            }

            public override void MessageReceived(INextFilter nextFilter, ISession session, IMessage message)
            {
                if (message is QuoteMessage)
                {
                    message = _quoteConnection._messagePack.Unpack(message);
                    // Login answers are consumed here and never reach later filters, whatever
                    // their Error value. A nonzero Error only skips the replay and the
                    // session-created signal.
                    if (message is Com.Tornenor.Net.Protocol.Quote.Login.AnsLogin)
                    {
                        Com.Tornenor.Net.Protocol.Quote.Login.AnsLogin ansLogin = message as Com.Tornenor.Net.Protocol.Quote.Login.AnsLogin;
                        if (ansLogin.Error == 0)
                        {
                            if (_quoteConnection._subscribeMessage != null)
                            {
                                // Replaying the subscription restores it after a re-login.
                                _quoteConnection.Write(_quoteConnection._subscribeMessage);
                            }
                            _quoteConnection.FilterChain.OnSessionCreated();
                        }
                        return;
                    }

                }
                // Non-quote messages pass on unchanged, while other quote messages pass on in
                // unpacked form.
                base.MessageReceived(nextFilter, session, message);
            }

            public override void MessageSent(INextFilter nextFilter, ISession session, IMessage message)
            {
                if (message is Com.Tornenor.Net.Protocol.Quote.AskData)
                {
                    Com.Tornenor.Net.Protocol.Quote.AskData askData = message as Com.Tornenor.Net.Protocol.Quote.AskData;
                    if (askData.DataHead != null && askData.DataHead.Type == 0x0a01)
                    {
                        // Sending a type 0x0a01 request with an empty list clears the remembered
                        // subscription, so nothing is replayed after the next login.
                        if (askData.Requests.Count > 0)
                        {
                            _quoteConnection._subscribeMessage = askData;
                        }
                        else
                        {
                            _quoteConnection._subscribeMessage = null;
                        }
                    }
                }
                base.MessageSent(nextFilter, session, message);
            }
        }
   
    }
}
