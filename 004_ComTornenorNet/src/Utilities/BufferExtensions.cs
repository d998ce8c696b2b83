/*
 * Write helpers that copy a value's bytes into a buffer at offset and move offset past them, so
 * calls can follow one another field by field. The ushort and int overloads share Put, while the
 * string overload writes GBK text and cuts it to fit.
 */
using System;
using System.Text;

namespace Com.Tornenor.Net.Utilities
{
    /// <summary>
    /// 把值按小端写入缓冲区的 offset 处, 并把 offset 移过写入的字节.
    /// </summary>
    public static class BufferExtensions
    {
        public static void CopyTo(this byte[] buffer, ushort value, ref int offset)
        {
            // BitConverter gives the bytes in the host's byte order: 2 bytes for a ushort, 4 for
            // an int.
            Put(buffer, BitConverter.GetBytes(value), ref offset);
        }

        public static void CopyTo(this byte[] buffer, int value, ref int offset)
        {
            Put(buffer, BitConverter.GetBytes(value), ref offset);
        }

        /// <summary>
        /// GBK 编码写入, 超出缓冲区剩余长度的部分截去.
        /// </summary>
        public static void CopyTo(this byte[] buffer, string value, ref int offset)
        {
            var bytes = Encoding.GetEncoding("GBK").GetBytes(value);
            // Bytes beyond the buffer's end are dropped, and no length prefix or terminator is
            // added. For example, 10 encoded bytes with 6 bytes left copy 6 and move offset by 6.
            var length = Math.Min(bytes.Length, buffer.Length - offset);
            Array.Copy(bytes, 0, buffer, offset, length);
            offset += length;
        }

        private static void Put(byte[] buffer, byte[] bytes, ref int offset)
        {
            // Nothing is cut here: Array.Copy throws if the buffer lacks room for all the bytes,
            // and offset then stays unchanged.
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            offset += bytes.Length;
        }
    }
}
