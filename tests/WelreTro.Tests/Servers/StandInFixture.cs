using System;
using System.Collections.Generic;
using System.Threading;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Connection;
using Servers;
using Xunit;

namespace WelreTro.Tests.Servers
{
    /// <summary>
    /// Starts the stand-in servers in-process and hands out the program's sessions
    /// (ConnectionManager), each connected once and logged in.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        private readonly Dictionary<string, ISession> _sessions = new Dictionary<string, ISession>();

        public StandInFixture()
        {
            StandIn = StandIn.Start();
        }

        public StandIn StandIn { get; private set; }

        public ISession Open(string server)
        {
            lock (_sessions)
            {
                if (!_sessions.ContainsKey(server))
                {
                    var session = ConnectionManager.Instance().GetSession(server, "", true);
                    Connect(session);
                    _sessions[server] = session;
                }
                return _sessions[server];
            }
        }

        /// <summary>
        /// Connects and waits for Created (the server answered the login).
        /// </summary>
        public static void Connect(ISession session)
        {
            var created = new ManualResetEventSlim();
            session.Created += (sender, e) => created.Set();
            session.Connect();
            Assert.True(created.Wait(5000), "no login answer");
        }

        /// <summary>
        /// Runs send and returns the first received message of type T that matches.
        /// </summary>
        public static T Request<T>(ISession session, Action send, Func<T, bool> match) where T : class
        {
            T found = null;
            var done = new ManualResetEventSlim();
            EventHandler<NetEventArgs> handler = (sender, e) =>
            {
                var message = e.Message as T;
                if (message != null && match(message) && Interlocked.CompareExchange(ref found, message, null) == null)
                {
                    done.Set();
                }
            };
            session.MessageReceived += handler;
            try
            {
                send();
                Assert.True(done.Wait(5000), "no answer");
                return found;
            }
            finally
            {
                session.MessageReceived -= handler;
            }
        }

        public void Dispose()
        {
            foreach (var session in _sessions.Values)
            {
                session.Close();
            }
            StandIn.Dispose();
        }
    }
}
