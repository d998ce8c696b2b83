/*
 * Event data for a network session that can also carry a received message; each constructor fills
 * in only the parts it is given.
 */
namespace Com.Tornenor.Net
{
    using System;
    using Message;

    public class NetEventArgs : SessionEventArgs
    {
        /// <summary>
        /// With no session, the base Session is null and only Exception is set.
        /// </summary>
        public NetEventArgs(Exception e)
            : base(null)
        {
            Exception = e;
        }

        public NetEventArgs(ISession session) : base(session)
        {
            
        }

        public NetEventArgs(ISession session, Exception e)
            : base(session)
        {
            Exception = e;
        }

        public NetEventArgs(ISession session, IMessage message)
            : base(session)
        {
            // Only this constructor sets Message, so the others leave it null.
            Message = message;
        }

        public IMessage Message
        {
            get;
            private set;
        }
    }
}
