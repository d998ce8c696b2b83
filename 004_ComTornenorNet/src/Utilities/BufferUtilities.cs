/*
 * Checks that a buffer can supply a given number of bytes from an offset before a type is built
 * from it. On failure it throws with the type's name in the message, or UNKNOWN_TYPE when no type
 * is given.
 */
using System;

namespace Com.Tornenor.Net.Utilities
{
    public static class BufferUtilities
    {
        public const string UNKNOWN_TYPE = "UNKNOWN_TYPE";

        public static void CheckBuffer(byte[] buffer, Type type, int offset, int length)
        {
            string name = null;
            if (type != null)
            {
                name = type.Name;
            }
            else
            {
                name = UNKNOWN_TYPE;
            }

            if (buffer == null)
            {
                // The single-string constructor of ArgumentNullException takes a parameter name,
                // so this text ends up in ParamName.
                throw new ArgumentNullException(string.Format("can NOT construct {0}, buffer is null", name));
            }

            if (offset < 0)
            {
                throw new IndexOutOfRangeException(string.Format("can NOT construct {0}, offset {1}", name, offset));
            }

            // For example, a buffer of length 10 with offset 4 and need 8 gives 12 > 10, and the
            // message reports remaining 6, required length 8.
            if (buffer.Length < offset + length)
            {
                throw new IndexOutOfRangeException(string.Format(
                    "can NOT construct {4}, buffer[length={0}, offset={1}], remaining {2}, required length {3}",
                    buffer.Length, offset, buffer.Length - offset, length, name));
            }
        }
    }
}
