/*
 * Extension methods that write primitive values and GBK-encoded strings into a byte array and read
 * them back. Each method advances an offset the caller passes by ref, so consecutive calls lay
 * fields out back to back. Numbers go through BitConverter and so use the machine's byte order; no
 * byte swapping happens here. The writers funnel into the array CopyTo, which clips to the space
 * left. The fixed-size readers check room with IsOffsetInRange and throw instead, while GetString
 * clips like the writers. One offset variable must be threaded through every call on a buffer,
 * because each method both reads and advances it.
 */
using System;
using System.Text;
using Com.Tornenor.Net.Protocol.Tornenor;

namespace Com.Tornenor.Net
{
    public static class Extensions
    {
        /// <summary>
        /// Epoch for InMilliseconds; its Kind is Unspecified and DateTime subtraction compares raw
        /// ticks, so no time-zone conversion happens.
        /// </summary>
        public static readonly DateTime START_DATE = new DateTime(1970, 1, 1);

        /// <summary>
        /// The ulong cast drops the fractional part, so a time one and a half seconds after
        /// START_DATE gives 1500 and one 0.9 ms after it gives 0.
        /// </summary>
        public static ulong InMilliseconds(this DateTime dateTime)
        {
            return (ulong)(dateTime - START_DATE).TotalMilliseconds;
        }

        /// <summary>
        /// 把一个byte[] 复制到另一个byte[]
        /// </summary>
        /// <param name="array"></param>
        /// <param name="destination"></param>
        /// <param name="offset"></param>
        public static void CopyTo(this byte[] array, byte[] destination, ref int offset)
        {
            // The single-value overloads below all end up here. The checks run before the
            // empty-array case, so even an empty source throws when offset is at or past the end
            // of destination.
            if (destination == null)
                throw new ArgumentNullException("destination");
            if (offset < 0)
                throw new IndexOutOfRangeException("offset " + offset);

            int destinationLength = destination.Length;
            int remaining = destinationLength - offset;
            if (remaining <= 0)
                throw new IndexOutOfRangeException(String.Format("destination length {0}, offset {1}", destinationLength, offset));
            int arrayLength = array.Length;
            if (arrayLength == 0)
            {
                return;
            }
            // Bytes that do not fit are dropped rather than failing: 4 bytes written at offset 8
            // of a 10-byte destination copy only the first 2.
            if (arrayLength > remaining)
            {
                arrayLength = remaining;
            }

            Array.Copy(array, 0, destination, offset, arrayLength);
            // Offset moves by the bytes actually copied, so after a clipped copy it equals
            // destination.Length and the next write throws at the remaining check.
            offset += arrayLength;
        }

        /// <summary>
        /// 把值复制到一块数组中
        /// </summary>
        /// <param name="value"></param>
        /// <param name="destination"></param>
        /// <param name="offset"></param>
        public static void CopyTo(this bool value, byte[] destination, ref int offset)
        {
            // A boolean takes one byte, 1 or 0, which GetBoolean reads back as true for any
            // nonzero byte.
            var val = value ? (byte)1 : (byte)0;
            CopyTo(val, destination, ref offset);
        }

        public static void CopyTo(this byte value, byte[] destination, ref int offset)
        {
            // Wrapping the byte in a one-element array lets the shared path do the bounds checks
            // and the offset advance.
            CopyTo(new[] { value }, destination, ref offset);
        }

        public static void CopyTo(this char value, byte[] destination, ref int offset)
        {
            // Two bytes, the UTF-16 code unit, in machine byte order; GetChar reads the same
            // layout.
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        /// <summary>
        /// This and the following numeric overloads write BitConverter's native-order bytes: 2 for
        /// short and ushort, 4 for int, uint and float, 8 for long, ulong and double. A value that
        /// only partly fits is cut off by the array overload.
        /// </summary>
        public static void CopyTo(this short value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this ushort value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this int value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this uint value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this float value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this long value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this ulong value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this double value, byte[] destination, ref int offset)
        {
            CopyTo(BitConverter.GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this string value, byte[] destination, ref int offset)
        {
            // Writes the string's GBK bytes with no length prefix or terminator, so a reader must
            // know the byte count in advance. Encoding.GetEncoding throws if the runtime has no
            // GBK encoding available.
            CopyTo(Encoding.GetEncoding("GBK").GetBytes(value), destination, ref offset);
        }

        public static void CopyTo(this string value, int length, byte[] destination, ref int offset)
        {
            // Fixed-width field: the zero-filled buffer pads short strings and truncates long ones
            // to length bytes. For example, a string of 2 GBK bytes with length 6 writes those 2
            // bytes and then 4 zeros, and offset always advances by length.
            var buffer = new byte[length];
            if (length < 0)
                throw new ArgumentException("length " + length);
            if (length == 0)
                return;

            var tmp = Encoding.GetEncoding("GBK").GetBytes(value);
            Array.Copy(tmp, 0, buffer, 0, length > tmp.Length ? tmp.Length : length);
            // This is the instance Array.CopyTo, not the clipping extension, and offset goes by
            // value. A destination without length bytes of room therefore throws ArgumentException
            // instead of being truncated.
            buffer.CopyTo(destination, offset);
            offset += length;
        }

        /// <summary>
        /// 从byte[]中解析某一类型定长数据
        /// </summary>
        /// <param name="array"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static byte GetByte(this byte[] array, ref int offset)
        {
            // The fixed-size readers share one pattern: check that the type's bytes remain,
            // advance offset, then decode at the saved index. A failed check throws before offset
            // changes.
            IsOffsetInRange(array, offset, typeof(byte), 1);
            var index = offset;
            offset += 1;
            return array[index];
        }

        public static bool GetBoolean(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(byte), 1);
            var index = offset;
            offset += 1;
            // BitConverter.ToBoolean treats any nonzero byte as true.
            return BitConverter.ToBoolean(array, index);
        }

        public static char GetChar(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(char), 2);
            var index = offset;
            offset += 2;
            return BitConverter.ToChar(array, index);
        }

        public static short GetInt16(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(short), 2);
            var index = offset;
            offset += 2;
            return BitConverter.ToInt16(array, index);
        }

        public static ushort GetUInt16(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(ushort), 2);
            var index = offset;
            offset += 2;
            return BitConverter.ToUInt16(array, index);
        }

        public static int GetInt32(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(int), 4);
            var index = offset;
            offset += 4;
            return BitConverter.ToInt32(array, index);
        }

        public static uint GetUInt32(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(uint), 4);
            var index = offset;
            offset += 4;
            return BitConverter.ToUInt32(array, index);
        }

        public static float GetSingle(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(float), 4);
            var index = offset;
            offset += 4;
            return BitConverter.ToSingle(array, index);
        }

        public static long GetInt64(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(long), 8);
            var index = offset;
            offset += 8;
            return BitConverter.ToInt64(array, index);
        }

        public static ulong GetUInt64(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(ulong), 8);
            var index = offset;
            offset += 8;
            return BitConverter.ToUInt64(array, index);
        }

        public static double GetDouble(this byte[] array, ref int offset)
        {
            IsOffsetInRange(array, offset, typeof(ulong), 8);
            var index = offset;
            offset += 8;
            return BitConverter.ToDouble(array, index);
        }

        public static string GetString(this byte[] array, int count, ref int offset)
        {
            if (count < 0)
                throw new IndexOutOfRangeException("count " + count);
            // A zero count returns before offset is validated, so it succeeds even with a negative
            // or out-of-range offset.
            if (count == 0)
                return string.Empty;
            if (offset < 0)
                throw new IndexOutOfRangeException("offset " + offset);

            int arrayLength = array.Length;
            int remaining = arrayLength - offset;
            // A remaining count of 0 is allowed; count then clips to 0 and an empty string
            // results.
            if (remaining < 0)
                throw new IndexOutOfRangeException(String.Format("array length {0}, offset {1}", arrayLength, offset));
            // Unlike the fixed-size readers this clips: a count larger than what remains is cut to
            // the remaining bytes, and offset stops at array.Length instead of throwing.
            if (count > remaining)
            {
                count = remaining;
            }
            var index = offset;
            offset += count;
            // Decodes as GBK, then strips NUL padding and surrounding whitespace, so a 4-byte
            // field holding A, B and two zero bytes yields "AB". Offset still advances by the full
            // clipped count, padding included.
            return Encoding.GetEncoding("GBK").GetString(array, index, count).Trim(new char[] { '\0' }).Trim();
        }

        /// <summary>
        /// Returns nothing and reports a short buffer only by throwing IndexOutOfRangeException;
        /// type serves only to name the type in the message. Example: length 10, offset 7 and
        /// typeSize 4 leave 3 bytes, so it throws.
        /// </summary>
        public static void IsOffsetInRange(byte[] array, int offset, Type type, int typeSize)
        {
            if (offset < 0)
                throw new IndexOutOfRangeException("offset " + offset);

            int arrayLength = array.Length;
            int remaining = arrayLength - offset;
            if (remaining < typeSize)
                throw new IndexOutOfRangeException(String.Format("array length {0}, offset {1}, sizeof({2}) {3}", arrayLength, offset, type.Name, typeSize));
        }
    }
}
