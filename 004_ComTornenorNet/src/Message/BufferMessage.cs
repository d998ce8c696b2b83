/*
 * Wraps a copy of a byte array, from a given offset onward, as a message with a fixed service
 * name.
 */
using System;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Message
{
    public class BufferMessage : BaseMessage
    {
        public BufferMessage(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, 0);

            // For example, a 10-byte buffer with offset 4 gives a 6-byte copy of indices 4 to 9.
            // An offset equal to the length gives an empty array and skips the copy.
            Buffer = new byte[buffer.Length - offset];
            if (Buffer.Length > 0)
            {
                Array.Copy(buffer, offset, Buffer, 0, Buffer.Length);
            }
        }

        public byte[] Buffer
        {
            get;
            private set;
        }

        public override object ServiceName
        {
            get { return "HeartBeat"; }
        }
    }
}
