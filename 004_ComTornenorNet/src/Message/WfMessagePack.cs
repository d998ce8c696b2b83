/*
 * Encodes WfMessage objects as framed packets and decodes them back. A packet starts with the two
 * PACKETFLAG bytes and a big-endian length of everything after the first six bytes. Single-byte
 * and two-byte header fields and eight zero bytes follow, then a zlib-compressed UTF-8 JSON array
 * of the message units. UnpackHeader checks the marker and reports whether a whole packet is
 * present, and Unpack uses that result to throw, return null, or decode. Only the byte-stream
 * overload of Unpack is supported.
 */
using System;
using System.Text;
using Com.Tornenor.Net.Protocol.Tornenor;
using Com.Tornenor.Net.Utilities;
using Newtonsoft.Json;

namespace Com.Tornenor.Net.Message
{
    public class WfMessagePack : IMessagePack
    {
        public readonly byte[] PACKETFLAG = new byte[] { 0x87, 0x91 };

        public byte[] Pack(IMessage message)
        {
            if (message is WfMessage)
            {
                WfMessage messageBus = message as WfMessage;
                var messageStr = JsonConvert.SerializeObject(messageBus.MessageUnits);

                // Pack always compresses, so it sets Ziped on the caller's message before writing,
                // and the flag in the packet matches the body.
                messageBus.Ziped = 0x01;

                byte[] compressPacket = ZLibUtil.Compress(Encoding.UTF8.GetBytes(messageStr));
                byte[] totalPacket = null;
                if (compressPacket == null)
                {
                    totalPacket = new byte[24];
                }
                else
                {
                    // The 24 fixed bytes are 6 of marker and length plus 10 of fields and 8
                    // reserved, as the trailing byte counts below add up.
                    totalPacket = new byte[24 + compressPacket.Length];
                }
                // Fields are written first, from byte 6; the marker and length go in last, once
                // the total size is known.
                int curSize = 6;

                messageBus.SystemNo.CopyTo(totalPacket, ref curSize);   //2
                totalPacket[curSize++] = messageBus.BranchNo;               //1
                totalPacket[curSize++] = messageBus.EventType;           //1
                totalPacket[curSize++] = messageBus.Version;               //1
                totalPacket[curSize++] = messageBus.Ziped;  	        //1
                totalPacket[curSize++] = messageBus.Encrypt;               //1
                if (messageBus.MessageUnits != null)
                {
                    // The cast keeps only the low 8 bits of the count (300 units write 44); Unpack
                    // skips this byte and takes the count from the JSON.
                    totalPacket[curSize++] = (byte)messageBus.MessageUnits.Count;   //1
                }
                else
                {
                    totalPacket[curSize++] = 0;   //1
                }
                messageBus.PacketId.CopyTo(totalPacket, ref curSize);    //2
                // These eight bytes stay zero, so the compressed body starts at byte 24.
                curSize += 8;
                compressPacket.CopyTo(totalPacket, curSize);

                PACKETFLAG.CopyTo(totalPacket, 0);
                curSize = PACKETFLAG.Length;
                // The length excludes the marker and the length field itself. The reversed copy
                // writes it most significant byte first on a little-endian machine, so a 124-byte
                // packet stores 118 as 00 00 00 76.
                byte[] size = BitConverter.GetBytes(totalPacket.Length - PACKETFLAG.Length - 4);
                for (int i = 3; i > -1; i--)
                {
                    totalPacket[curSize++] = size[i];
                }
                return totalPacket;
            }
            return null;
        }

        public int HeaderLength
        {
            // UnpackHeader reports 0 for buffers shorter than this, before it looks at the marker.
            get { return 18; }
        }

        public int UnpackHeader(byte[] buffer)
        {
            // Result is -1 for a wrong marker or a negative length, and 0 when the buffer is
            // shorter than HeaderLength or the declared length exceeds the bytes after the
            // six-byte prefix. Otherwise it is the declared length, read from the start of buffer.
            int pktSize = 0;
            int offset = 0;
            if (buffer.Length >= HeaderLength)
            {
                //接收数据
                if (buffer.GetByte(ref offset) == PACKETFLAG[0] && buffer.GetByte(ref offset) == PACKETFLAG[1])
                {
                    // Reversing bytes 2 to 5 before BitConverter.ToInt32 undoes the
                    // most-significant-first order Pack writes on a little-endian machine.
                    var b = new byte[] { buffer[5], buffer[4], buffer[3], buffer[2] };
                    pktSize = BitConverter.ToInt32(b, 0);
                    if (pktSize < 0)
                        pktSize = -1;
                    else if (pktSize > buffer.Length - 6)
                        pktSize = 0;
                }
                else
                {
                    pktSize = -1;
                }
            }
            return pktSize;
        }

        public IMessage Unpack(byte[] buffer, ref int offset)
        {
            int pktSize = UnpackHeader(buffer);
            if (pktSize == -1)
                throw new Exception(GetType() + " pack message error");
            else if (pktSize == 0)
                return null;

            WfMessage message = new WfMessage();
            // Skips the marker and length; the field order below mirrors Pack.
            offset += 6;
            message.SystemNo = buffer.GetInt16(ref offset);
            message.BranchNo = buffer[offset++];
            message.EventType = buffer[offset++];
            message.Version = buffer[offset++];
            message.Ziped = buffer[offset++];
            message.Encrypt = buffer[offset++];
            // The unit-count byte is skipped; the JSON array alone determines how many units are
            // added.
            offset += 1;
            message.PacketId = buffer.GetInt16(ref offset);
            offset += 8;

            // pktSize counts the bytes after the six-byte prefix, so subtracting the message's
            // HeaderLength leaves the body length. A negative body, or one running past the
            // buffer, throws.
            int bodyLength = pktSize - message.HeaderLength;
            if (bodyLength < 0 || bodyLength > buffer.Length - offset)
                throw new Exception(GetType() + " pack message error");
            var bodyBuffer = new byte[bodyLength];
            Array.Copy(buffer, offset, bodyBuffer, 0, bodyBuffer.Length);
            // Offset now sits just past this packet, ready for the next one in the same buffer.
            offset += bodyBuffer.Length;

            string msg = null;
            // Only 0x01 means compressed; any other value is decoded as plain UTF-8 JSON.
            if (message.Ziped == 0x01)
            {
                bodyBuffer = ZLibUtil.Decompress(bodyBuffer);
            }
            msg = Encoding.UTF8.GetString(bodyBuffer);
            // Units are appended to the MessageUnits list the new WfMessage already holds, not
            // assigned to it.
            message.MessageUnits.AddRange(JsonConvert.DeserializeObject<System.Collections.Generic.List<WfMessageUnit>>(msg));

            return message;
        }

        public IMessage Unpack(IMessage message)
        {
            throw new NotSupportedException();
        }
    }
}
