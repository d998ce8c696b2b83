/*
 * Holds a security identity as an 8-byte record: a 16-bit code type followed by a 6-byte code
 * string. It can be read from a buffer at an offset or built from values, and GetBytes writes it
 * back. Bit masks split its code type into market, bourse and kind parts, and equality and hashing
 * use both the code type and the code.
 */
using System;
using Com.Tornenor.Net.Utilities;
using Com.Tornenor.Net.Protocol.Quote.Realtime;

namespace Com.Tornenor.Net.Protocol.Quote
{
    public class CodeInfo : IQuoteRequest
    {
        public const int LENGTH = 2 + 6;

        /// <summary>
        /// For code type 0x1101 the masks give Market 0x1000, Bourse 0x1100 and Kind 0x01.
        /// </summary>
        public const ushort MARKET_MASK = 0xF000;
        public const ushort BOURSE_MASK = 0xFF00;
        public const ushort KIND_MASK = 0x00FF;

        public CodeInfo(string code, ushort type)
        {
            Code = code;
            CodeType = type;
        }

        public CodeInfo(byte[] buffer, int offset = 0)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset < 0)
            {
                throw new IndexOutOfRangeException("offset=" + offset);
            }

            if (buffer.Length < offset + LENGTH)
            {
                throw new IndexOutOfRangeException(string.Format(
                    "buffer[length=%d, offset=%d], remaining %d, required length %d",
                    buffer.Length, offset, buffer.Length - offset, LENGTH));
            }

            CodeType = buffer.GetUInt16(ref offset);
            Code = buffer.GetString(6, ref offset);
        }

        public ushort CodeType { get; protected set; }

        public string Code { get; protected set; }

        public byte[] GetBytes()
        {
            byte[] buffer = new byte[LENGTH];
            int offset = 0;
            buffer.CopyTo(CodeType, ref offset);

            // With a null Code the six code bytes stay zero, so the record keeps its fixed 8-byte
            // length.
            if (Code != null)
            {
                buffer.CopyTo(Code, ref offset);
            }

            return buffer;
        }

        public int Length
        {
            get { return LENGTH; }
        }

        public ushort Market
        {
            get { return (ushort) (CodeType & MARKET_MASK); }
        }

        public ushort Bourse
        {
            get { return (ushort) (CodeType & BOURSE_MASK); }
        }

        public ushort Kind
        {
            get { return (ushort) (CodeType & KIND_MASK); }
        }

        public override bool Equals(object obj)
        {
            // Comparing exact runtime types means an instance of a subclass never equals a plain
            // CodeInfo, even when both fields match.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            CodeInfo that = obj as CodeInfo;
            return CodeType == that.CodeType && Equals(Code, that.Code);
        }

        public override int GetHashCode()
        {
            // Uses the same two fields Equals compares, so equal objects hash alike; a null Code
            // hashes to the code type alone.
            if (Code == null)
            {
                return CodeType;
            }

            return Code.GetHashCode() ^ CodeType;
        }

        public override string ToString()
        {
            // Prints the code type in decimal: type 0x1101 with code X1 gives [4353]X1.
            return "[" + CodeType + "]" + Code;
        }
    }
}
