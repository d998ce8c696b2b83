/*
 * Unwraps a compressed answer. A 10-byte header holds a short type, the compressed length and the
 * expected original length. Everything after the header is inflated with ZLibUtil and stored in
 * Stream once the output length matches.
 */
namespace Com.Tornenor.Net.Protocol.Quote
{
    using System;
    using ICSharpCode.SharpZipLib.Zip.Compression;
    using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
    using Com.Tornenor.Net.Utilities;

    /// <summary>
    /// 普通压缩格式数据
    /// </summary>
    public class TransZipData : QuoteAnswerData
    {
        public TransZipData(byte[] buffer, int offset = 0)
        {
            // These header reads use BitConverter, so they follow the machine's byte order. The
            // base class is built with its parameterless constructor, not from this buffer.
            Type = BitConverter.ToInt16(buffer, offset);
            offset += sizeof(short);
            ZipLength = BitConverter.ToUInt32(buffer, offset);
            offset += sizeof(uint);
            OriginalLength = BitConverter.ToUInt32(buffer, offset);
            offset += sizeof(uint);

            // The whole tail of the buffer is copied, not just ZipLength bytes, so any trailing
            // bytes reach the decompressor too.
            var len = buffer.Length - offset;
            var buff = new byte[len];
            Array.Copy(buffer, offset, buff, 0, len);

            // Makes up to three attempts on the same input. A length mismatch on the third attempt
            // throws, so any constructed instance has Success true and Stream set.
            for (int i = 1; i <= 3; ++i)
            {
                var buf = ZLibUtil.Decompress(buff);
                if (buf.Length != (int) OriginalLength)
                {
                    if (i == 3)
                    {
                        throw new Exception("decompress data failed. original length = "
                            + OriginalLength + ", decompressed length = " + buf.Length);
                    }
                    continue;
                }

                Success = true;
                Stream = buf;
                break;
            }
        }

        public short Type
        {
            get;
            private set;
        }

        public uint ZipLength
        {
            get;
            private set;
        }

        public uint OriginalLength
        {
            get;
            private set;
        }

        public bool Success
        {
            get;
            private set;
        }

    }
}
