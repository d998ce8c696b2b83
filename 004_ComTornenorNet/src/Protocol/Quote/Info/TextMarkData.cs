/*
 * A fixed 400-byte mark block that opens every text answer and, through ReqTextData, also forms a
 * text request: four 32-bit values followed by the fixed-width strings InfoCfg (128), Title (64)
 * and FilePath (192). The buffer constructor and GetBytes use the same field order and widths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Info
{
    /// <summary>
    /// 盘后资讯请求数据
    /// </summary>
    public class TextMarkData
    {
        /// <summary>
        /// Key strings that begin with a "%s" placeholder; nothing here fills it in.
        /// </summary>
        public const string INFO_PATH_KEY_F10 = "%s" + "F10资讯路径";
        public const string INFO_PATH_KEY_TREND = "%s" + "分时资讯路径";
        public const string INFO_PATH_KEY_TECH = "%s" + "盘后资讯路径";
        public const string INFO_PATH_KEY_REPORT = "%s" + "报表资讯路径";
        public const string INFO_PATH_KEY_SPEC = "%s" + "特色资讯路径";
        /// <summary>
        /// 16 bytes of integers plus 128 + 64 + 192 bytes of text.
        /// </summary>
        public const int LENGTH = 400;
        public TextMarkData()
        {

        }
        public TextMarkData(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            CRC = buffer.GetUInt32(ref offset);
            BeginPos = buffer.GetUInt32(ref offset);
            EndPos = buffer.GetUInt32(ref offset);
            CheckCRC = buffer.GetUInt32(ref offset);
            InfoCfg = buffer.GetString(128, ref offset);
            Title = buffer.GetString(64, ref offset);
            FilePath = buffer.GetString(192, ref offset);
        }

        public byte[] GetBytes()
        {
            byte[] buffer = new byte[LENGTH];
            int offset = 0;
            CRC.CopyTo(buffer, ref offset);
            BeginPos.CopyTo(buffer, ref offset);
            EndPos.CopyTo(buffer, ref offset);
            CheckCRC.CopyTo(buffer, ref offset);
            InfoCfg.CopyTo(128, buffer, ref offset);
            Title.CopyTo(64, buffer, ref offset);
            FilePath.CopyTo(192, buffer, ref offset);
            return buffer;
        }

        public int Length { get { return LENGTH; } }

        public uint CRC { get; protected set; }
        public uint BeginPos { get; protected set; }
        public uint EndPos { get; protected set; }
        public uint CheckCRC { get; protected set; }
        public string InfoCfg { get; protected set; }
        public string Title { get; protected set; }
        public string FilePath { get; protected set; }
    }

    /// <summary>
    /// The setters are protected, so request values can only be assigned from a subclass; GetBytes
    /// writes whatever the properties hold when it runs.
    /// </summary>
    public class ReqTextData : TextMarkData, IQuoteRequest
    {
        public ReqTextData()
        {
        }
    }
}
