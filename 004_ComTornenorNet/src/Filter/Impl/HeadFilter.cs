/*
 * Sits at the head of a filter chain: writes reaching it go to the session, and closes stop here.
 */
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net.Filter.Impl
{
    public class HeadFilter : Filter
    {
        public override void FilterWrite(INextFilter nextFilter, ISession session, IMessage message)
        {
            session.Write(message);
        }

        public override void FilterClose(INextFilter nextFilter, ISession session)
        {
        }
    }
}
