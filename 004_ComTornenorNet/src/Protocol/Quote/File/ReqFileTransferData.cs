/*
 * Builds the fixed 268-byte body of a file transfer request: three ints in machine byte order,
 * then a 256-byte GBK path field.
 */
using System;
using System.Collections.Generic;
using Com.Tornenor.Net;

namespace Com.Tornenor.Net.Protocol.Quote.File
{
    public class ReqFileTransferData : IQuoteRequest
    {
        public const int LENGTH = 4 + 4 + 4 + 256;

        public int CRC
        {
            get;
            set;
        }

        public int OffsetPos
        {
            get;
            set;
        }

        public int CheckCRC
        {
            get;
            set;
        }

        public string FilePath
        {
            get;
            set;
        }

        public byte[] GetBytes()
        {
            var bytes = new byte[LENGTH];
            int offset = 0;
            CRC.CopyTo(bytes, ref offset);
            OffsetPos.CopyTo(bytes, ref offset);
            CheckCRC.CopyTo(bytes, ref offset);
            // A path longer than 256 GBK bytes is cut off by the clipping CopyTo, a shorter one
            // leaves zeros after it, and a null or empty path leaves the whole field zero.
            if (FilePath != null)
            {
                FilePath.CopyTo(bytes, ref offset);
            }
            return bytes;
        }

        public int Length
        {
            get { return LENGTH; }
        }
    }
}
