/*
 * Builds a login request when constructed and installs a filter that drives the session. On open,
 * the filter writes that login message. On idle, it writes a fixed two-byte buffer. On a login
 * answer with Error 0, it writes the last recorded subscription again and raises session creation
 * on the chain. It records each sent AskData whose head type is 2561 as that subscription.
 * Outgoing traffic uses _quotePack, exposed through MessagePack, while incoming QuoteMessages are
 * unpacked with _messagePack.
 */
using Com.Tornenor.Net.Config;
using Com.Tornenor.Net.Filter;
using Com.Tornenor.Net.Filter.Impl;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Message.Quote;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.Login;
using Com.Tornenor.Net.Utilities;
using System;

namespace Com.Tornenor.Net.Connection {
    public class SpConnection : NetClient {
        private readonly IMessage _loginMessage;
        private readonly IMessagePack _messagePack;
        private readonly IMessagePack _quotePack;
        /// <summary>
        /// Set only in MessageSent and read after login, so a subscription sent earlier is written
        /// again after every successful login.
        /// </summary>
        private IMessage _subscribeMessage;

        public SpConnection(ServerConfig config, string serverName, string siteName)
            : base(config, serverName, siteName) {
            var head = new DataHead(258) { Operator = 8 };
            var pkt = new AskData(head);
            var server = config.GetServer(serverName);
            var req = new LoginRequest { User = server.User, Password = new HsDes().encode(server.Password) };
            pkt.AddRequest(req);

            // Called after AddRequest, so the computed size is taken with the login request
            // already attached.
            pkt.CalculateSize();
            _loginMessage = pkt;
            _quotePack = new QuotePack {IsEncrypt = false};
            _messagePack = new QuoteMessagePack {IsEncrypt = false};
            // The Guid suffix keeps the filter name distinct for each connection in the chain.
            FilterChain.AddLast("SystemFilter-" + Guid.NewGuid().ToString("D"), new QuoteFilter(this));
        }

        public override IMessagePack MessagePack {
            get { return _quotePack; }
        }

        public override void PrePutMessage(IMessage msg) {
        }

        public override IMessage PollMessage() {
            return null;
        }

        private class QuoteFilter : Filter.Impl.Filter {
            private readonly SpConnection _quoteConnection;
            private readonly byte[] _heartBeatBuffer = new byte[2] { 0xCC, 0xCC };

            public QuoteFilter(SpConnection quoteConnection) {
                _quoteConnection = quoteConnection;
            }

            public override void SessionOpened(INextFilter nextFilter, ISession session) {
                // Writes through the connection rather than the session argument, then lets later
                // filters see the open.
                _quoteConnection.Write(_quoteConnection._loginMessage);
                base.SessionOpened(nextFilter, session);
            }

            public override void SessionIdle(INextFilter nextFilter, ISession session) {
                session.Write(new BufferMessage(_heartBeatBuffer, 0));
                base.SessionIdle(nextFilter, session);
            }

            public override void MessageReceived(INextFilter nextFilter, ISession session, IMessage message) {
                if (message is QuoteMessage) {
                    // Uses _messagePack, not the _quotePack returned by the MessagePack property.
                    message = _quoteConnection._messagePack.Unpack(message);
                    if (message is AnsLogin) {
                        var ansLogin = message as AnsLogin;
                        // A nonzero Error writes nothing, and the return below still swallows the
                        // message, so later filters never receive any AnsLogin.
                        if (ansLogin.Error == 0) {
                            if (_quoteConnection._subscribeMessage != null) {
                                _quoteConnection.Write(_quoteConnection._subscribeMessage);
                            }
                            // Runs only after the replay write, so the subscription is queued
                            // before session creation is signalled.
                            _quoteConnection.FilterChain.OnSessionCreated();
                        }
                        return;
                    }
                }
                base.MessageReceived(nextFilter, session, message);
            }

            public override void MessageSent(INextFilter nextFilter, ISession session, IMessage message) {
                if (message is AskData) {
                    var req = message as AskData;
                    if (req.DataHead != null) {
                        if (req.DataHead.Type == 2561) {
                            // An empty type-2561 request clears the record, so nothing is replayed
                            // at the next login.
                            if (req.Requests.Count > 0) {
                                _quoteConnection._subscribeMessage = req;
                            } else {
                                _quoteConnection._subscribeMessage = null;
                            }
                        }
                    }
                }
                base.MessageSent(nextFilter, session, message);
            }
        }
    }
}
