/*
 * Reads and writes the fixed 16-byte header that leads a quote request or answer: the type (2
 * bytes), Index (1), Operator (1), Key (4) and a CodeInfo record (8). The parameterless
 * constructor draws Key from the shared PacketIdGenerator. The type constructor leaves Key at 0
 * and PrivateKey null. The buffer constructor and GetBytes walk the fields in the same order.
 */
using Com.Tornenor.Net.Utilities;
using System;
using System.Collections.Generic;
using System.Text;

namespace Com.Tornenor.Net.Protocol.Quote
{
    /// <summary>
    /// 请求或应答数据头
    /// </summary>
    public class DataHead : IQuoteRequest
    {
        /// <summary>
        /// 固定长度
        /// </summary>
        public const int LENGTH = 16;

        public const int DataHeadLength = LENGTH;

        /// <summary>
        /// 类型
        /// 每次客户端发出的请求会被服务器端返回同样的类型，这样，客户端就可以根据类型处理返回的包
        /// </summary>
        public ushort Type { get; private set; }

        /// <summary>
        /// 备用数据项
        /// </summary>
        public byte Index { get; set; }

        /// <summary>
        /// 报价服务器压入时标记
        /// </summary>
        public byte Operator { get; set; }

        /// <summary>
        /// 索引值
        /// 在双向通讯时，命令双方可以利用这个字段进行多包请求的管理。
        /// </summary>
        public int Key { get; set; }

        /// <summary>
        /// 股票数据项
        /// </summary>
        public CodeInfo PrivateKey { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        public DataHead()
        {
            // Each new header takes the next shared id, and the first id the generator gives is
            // 51. Type stays 0 because nothing sets it on this path.
            Key = PacketIdGenerator.GetInstance().Generate();
        }

        /// <summary>
        /// 构造
        /// </summary>
        public DataHead(ushort type)
        {
            // No id is generated here, so Key stays 0 unless a caller sets it.
            Type = type;
        }

        /// <summary>
        /// 从buffer中的offset位置读取
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        public DataHead(byte[] buffer, int offset = 0)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset < 0)
            {
                throw new IndexOutOfRangeException("offset=" + offset);
            }

            // Checking all 16 bytes here also covers the 8 that CodeInfo reads, so its own bounds
            // check passes.
            if (buffer.Length < offset + LENGTH)
            {
                throw new IndexOutOfRangeException(string.Format(
                    "buffer[length=%d, offset=%d], remaining %d, required length %d",
                    buffer.Length, offset, buffer.Length - offset, LENGTH));
            }

            Type = buffer.GetUInt16(ref offset);
            Index = buffer[offset++];
            Operator = buffer[offset++];
            Key = buffer.GetInt32(ref offset);
            // By this point offset has moved 8 bytes, so the CodeInfo occupies bytes 8 to 15 of
            // the header.
            PrivateKey = new CodeInfo(buffer, offset);
        }

        /// <summary>
        /// 返回字节表示
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            var buffer = new byte[LENGTH];
            int offset = 0;
            buffer.CopyTo(Type, ref offset);
            buffer[offset++] = Index;
            buffer[offset++] = Operator;
            // BitConverter writes Key in the machine's byte order.
            byte[] temp = BitConverter.GetBytes(Key);
            Array.Copy(temp, 0, buffer, offset, temp.Length);
            offset += 4;

            // Without a PrivateKey the last 8 bytes stay zero, which keeps the header at 16 bytes.
            if (PrivateKey != null)
            {
                temp = PrivateKey.GetBytes();
                Array.Copy(temp, 0, buffer, offset, temp.Length);
            }
            offset += 8;
            return buffer;
        }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length
        {
            get { return LENGTH; }
        }
    }
}
