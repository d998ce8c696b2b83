/*
 * Frames outgoing quote messages and turns incoming frames, each an 8-byte header plus a body,
 * into messages. Pack hands the message and the IsEncrypt flag to QuotePacket. Unpack gets the
 * body size from QuotePacket.UnpackHeader, then either decrypts, strips and inflates the body or
 * parses it in place, and finally advances the caller's offset past the frame. BuildAnswerData is
 * the hook that turns a body into a message. Here it only wraps the bytes in a QuoteMessage, after
 * unpacking a 0x8001 compressed envelope, and subclasses override it to produce typed answers.
 */
using System;
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Protocol.Quote;
using Com.Tornenor.Net.Protocol.Quote.AutoPush;
using Com.Tornenor.Net.Protocol.Quote.Candlestick;
using Com.Tornenor.Net.Protocol.Quote.File;
using Com.Tornenor.Net.Protocol.Quote.Finance;
using Com.Tornenor.Net.Protocol.Quote.GeneralSort;
using Com.Tornenor.Net.Protocol.Quote.Info;
using Com.Tornenor.Net;
using Com.Tornenor.Net.Protocol.Quote.Init;
using Com.Tornenor.Net.Protocol.Quote.Realtime;
using Com.Tornenor.Net.Protocol.Quote.Realtime.Ext;
using Com.Tornenor.Net.Protocol.Quote.ReportSort;
using Com.Tornenor.Net.Protocol.Quote.Server;
using Com.Tornenor.Net.Protocol.Quote.Server.Calc;
using Com.Tornenor.Net.Protocol.Quote.StockTick;
using Com.Tornenor.Net.Protocol.Quote.Trend;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Message.Quote
{
    public class QuotePack : IMessagePack
    {
        /// <summary>
        /// Only QuoteMessage, AskData and BufferMessage are framed; any other message yields null
        /// rather than an exception.
        /// </summary>
        public byte[] Pack(IMessage message)
        {
            if (message is QuoteMessage)
            {
                var packet = new QuotePacket(message as QuoteMessage) { IsEncrypt = IsEncrypt };
                return packet.GetBytes();
            }
            else if (message is AskData)
            {
                var askData = message as AskData;
                var packet = new QuotePacket(askData) { IsEncrypt = IsEncrypt };
                return packet.GetBytes();
            }
            else if (message is BufferMessage)
            {
                var askData = message as BufferMessage;
                var packet = new QuotePacket(askData) { IsEncrypt = IsEncrypt };
                return packet.GetBytes();
            }
            return null;
        }

        /// <summary>
        /// In Unpack this flag selects the decrypt-and-inflate path, and in Unpack(IMessage) it
        /// decides where parsing starts, so it must match how the peer framed the data.
        /// </summary>
        public bool IsEncrypt {
            get;
            set;
        }
        
        public int HeaderLength
        {
            get { return 8; }
        }

        public int UnpackHeader(byte[] buffer)
        {
            return QuotePacket.UnpackHeader(buffer, IsEncrypt);
        }

        /// <summary>
        /// Decrypts a copy of the body, requires at least 8 decrypted bytes, discards those first 8
        /// and inflates the rest with zlib; for example, 40 decrypted bytes leave 32 compressed
        /// bytes to inflate.
        /// </summary>
        private byte[] UnpackContent(byte[] buffer, int offset, int length)
        {
            byte[] newBuffer = new byte[length];
            Array.Copy(buffer, offset, newBuffer, 0, length);

            var descompress = EncryptUtils.Decrypt(newBuffer);
            if (descompress == null || descompress.Length < 8)
                throw new Exception(GetType() + " Unpack Message Error");
            var data = new byte[descompress.Length - 8];
            Array.Copy(descompress, 8, data, 0, data.Length);
            return ZLibUtil.Decompress(data);
        }

        public IMessage Unpack(byte[] buffer, ref int offset)
        {
            // A negative size throws; zero returns null and leaves offset unchanged.
            int size = UnpackHeader(buffer);
            if (size < 0)
                throw new Exception(GetType() + " Unpack Message Error");
            else if (size == 0)
                return null;
            int start = offset + 8;
            IMessage message;
            if (IsEncrypt)
            {
                var data = UnpackContent(buffer, start, size);
                message = BuildAnswerData(data, 0);
            }
            else
            {
                // Without encryption the body is parsed from this frame only, header kept.
                Array.Resize(ref buffer, start + size);
                // Resize rebinds only the local parameter, so the caller's array is left as it
                // was; the header stays in front, which is why parsing starts at start.
                message = BuildAnswerData(buffer, start);
            }
            // The frame advance is always 8 plus the size from the header, whatever the decrypted
            // or decompressed length.
            offset += 8 + size;
            return message;
        }

        public virtual IMessage Unpack(IMessage message)
        {
            var quoteMessage = message as QuoteMessage;
            if (quoteMessage != null)
            {
                int offset = 0;
                // Streams from encrypted frames or from a 0x8001 envelope are parsed from 0;
                // otherwise the 8-byte header in front of the body is skipped.
                if (!IsEncrypt && !quoteMessage.IsAfterDescompress)
                {
                    offset += 8;
                }
                return BuildAnswerData(quoteMessage.Stream, offset);
            }
            throw new NotSupportedException();
        }

        protected virtual IMessage BuildAnswerData(byte[] buffer, int offset)
        {
            ushort msgId = buffer.GetUInt16(ref offset);
            if (0x8001 == msgId)
            {
                // offset - 2 steps back onto the id so TransZipData parses from it, and its
                // unpacked Stream replaces the buffer that gets wrapped.
                var data = new TransZipData(buffer, offset - 2);
                buffer = data.Stream;
            }
            // IsAfterDescompress tells Unpack(IMessage) that this stream no longer has a header in
            // front.
            var quoteMessage = new QuoteMessage(buffer) { IsAfterDescompress = 0x8001 == msgId };
            return quoteMessage;
        }
    }
}
