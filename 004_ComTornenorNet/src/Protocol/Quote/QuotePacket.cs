/*
 * Frames an outgoing quote message for the wire and checks the frame header of incoming bytes. A
 * plain frame is the 4-byte Header, a 4-byte body length and the content. An encrypted frame is
 * EncryptHeader, a length, and an encrypted block made from 8 zero bytes followed by the
 * compressed content. UnpackHeader reads the first 8 bytes back and returns the body length. It
 * returns 0 while the body is incomplete and -1 when the magic does not match.
 */
using Com.Tornenor.Net.Message;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote
{
    /// <summary>
    /// 行情数据包
    /// </summary>
    public class QuotePacket
    {
        /// <summary>
        /// Size of the frame header in bytes: four for the magic and four for the body length.
        /// </summary>
        public const int Length = 2 + 2 + 2 + 2;

        public static readonly byte[] Header = { 0x32, 0x30, 0x30, 0x33 };
        private static readonly byte[] EncryptHeader = { 0x37, 0x91, 0x82, 0xA9 };
        private static readonly byte[] Reserved = new byte[8];


        /// <summary>
        /// 是否加密
        /// </summary>
        public bool IsEncrypt { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="askData"></param>
        public QuotePacket(AskData askData)
        {
            // The request is turned into bytes once, here, so later changes to askData do not
            // reach this packet.
            Content = askData.GetBytes();
        }

        public QuotePacket(QuoteMessage message)
        {
            Content = message.Stream;
        }

        public QuotePacket(BufferMessage bufferMessage)
        {
            Content = bufferMessage.Buffer;
        }

        private byte[] Content { get; set; }

        /// <summary>
        /// 返回二进制所示报文内容
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            int offset = 0;
            // Compression runs before encryption, and the length written is that of the encrypted
            // block. Content itself stays as it is, so each call writes the same frame.
            if (IsEncrypt)
            {
                var content = ZLibUtil.Compress(Content);
                // Eight leading bytes stay zero ahead of the compressed data, and the whole block,
                // zeros included, is encrypted.
                var buffer1 = new byte[content.Length + 8];
                System.Array.Copy(content, 0, buffer1, 8, content.Length);
                buffer1 = EncryptUtils.Encrypt(buffer1);
                int length1 = buffer1.Length;
                var buf1 = new byte[8 + length1];
                EncryptHeader.CopyTo(buf1, ref offset);
                buf1.CopyTo(length1, ref offset);
                buffer1.CopyTo(buf1, ref offset);
                return buf1;
            }
            // For example, a 20-byte Content yields a 28-byte frame with 20 in the length field.
            int length = Content.Length;
            var buf = new byte[8 + length];
            Header.CopyTo(buf, ref offset);
            buf.CopyTo(length, ref offset);
            Content.CopyTo(buf, ref offset);
            return buf;
        }

        /// <summary>
        /// 返回行情报文头部报文体的长度
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="isEncrypt">是否加密传输</param>
        /// <returns></returns>
        public static int UnpackHeader(byte[] buffer, bool isEncrypt = false)
        {
            int length = 0;
            int offset = 0;
            // Fewer than 8 bytes cannot hold the magic and the length, so 0 is returned, the same
            // result as for an incomplete body.
            if (buffer.Length >= 8)
            {
                if (isEncrypt)
                {
                    if (buffer.GetByte(ref offset) == EncryptHeader[0] && buffer.GetByte(ref offset) == EncryptHeader[1] &&
                        buffer.GetByte(ref offset) == EncryptHeader[2] && buffer.GetByte(ref offset) == EncryptHeader[3])
                    {
                        length = buffer.GetInt32(ref offset);
                        // For example, a 20-byte buffer with length field 12 returns 12. With 13
                        // it returns 0, since only 12 bytes follow the header.
                        if (length > buffer.Length - 8) length = 0;
                    }
                    else
                    {
                        length = -1; //标识丢弃
                    }
                }
                else
                {
                    // The && chain stops reading at the first byte that differs from Header, and
                    // any mismatch gives -1.
                    if (buffer.GetByte(ref offset) == Header[0] && buffer.GetByte(ref offset) == Header[1] &&
                        buffer.GetByte(ref offset) == Header[2] && buffer.GetByte(ref offset) == Header[3])
                    {
                        length = buffer.GetInt32(ref offset);
                        if (length > buffer.Length - 8) length = 0;
                    }
                    else
                    {
                        length = -1; //标识丢弃
                    }
                }
            }
            return length;
        }
    }
}
