/*
 * Plain holder for a byte buffer, a length, an offset and an IMessage; it enforces no relation
 * between them.
 */
using System;
using Com.Tornenor.Net.Message;

namespace Com.Tornenor.Net
{
    internal class NetState
    {
        public byte[] Buffer
        {
            get;
            set;
        }

        public int Length
        {
            get;
            set;
        }

        public int Offset
        {
            get;
            set;
        }

        public IMessage Message
        {
            get;
            set;
        }
    }
}
