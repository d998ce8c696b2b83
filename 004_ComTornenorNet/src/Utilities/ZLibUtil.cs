/*
 * Compresses and decompresses byte arrays in the zlib format, with the two-byte header and
 * Adler-32 trailer around a deflate stream. Compress runs the input through a DeflaterOutputStream
 * into a MemoryStream. Decompress copies an InflaterInputStream over the input into a new
 * MemoryStream.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Com.Tornenor.Net.Utilities
{
    /// <summary>
    /// zlib (RFC 1950) 压缩与解压.
    /// </summary>
    public static class ZLibUtil
    {
        /// <summary>
        /// 压缩; 输入为 null 时返回 null.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            // The deflater stream must be disposed before ToArray, because disposing it finishes
            // the deflate data and writes the checksum trailer into output.
            using (var output = new MemoryStream())
            {
                // Passing false as the second argument keeps the zlib header and trailer, which
                // matches Inflater(false) in Decompress.
                using (var zip = new DeflaterOutputStream(output, new Deflater(Deflater.DEFAULT_COMPRESSION, false)))
                {
                    // With this off, disposing the deflater leaves output open for the ToArray
                    // call after the inner using block.
                    zip.IsStreamOwner = false;
                    zip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (var input = new InflaterInputStream(new MemoryStream(data), new Inflater(false)))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
