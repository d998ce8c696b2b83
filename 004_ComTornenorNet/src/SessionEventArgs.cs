/*
 * Base event data that fixes the session at construction and leaves Exception open to be set
 * later.
 */
namespace Com.Tornenor.Net
{
    using System;

    public class SessionEventArgs : EventArgs
    {
        public SessionEventArgs(ISession session)
        {
            this.Session = session;
        }

        public ISession Session
        {
            get;
            private set;
        }

        public Exception Exception
        {
            get;
            set;
        }
    }
}
