/*
 * Parses text and news answers: a 400-byte TextMarkData, a 32-bit Size, then a body whose form is
 * chosen by DataHead.Type. Types 1281 and 1282 give an InfoIndexData of 256-byte index records.
 * Type 1283 gives an InfoContentData of GBK text with trailing attachment name slots. Types 1285,
 * 1287, 2054, 2065 and 2067 give an InfoAttachedData holding the raw remaining bytes. Any other
 * type leaves Data null. InfoIndex.GetAttachedConfig builds id strings in the same ';'-separated
 * form that InfoContentData splits.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Info
{
    public class AnsTextData : QuoteAnswerData
    {
        public AnsTextData(byte[] buffer, int offset = 0) : base(buffer, offset) { }
        public AnsTextData(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset) { }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            MarkData = new TextMarkData(buffer, offset);
            offset += TextMarkData.LENGTH;
            Size = buffer.GetInt32(ref offset);
            switch (DataHead.Type)
            {
                case 1281:
                case 1282:
                    Data = new InfoIndexData(buffer, offset);
                    break;
                case 1283:
                    // The attachment ids for a content body come from the InfoCfg string of the
                    // mark block just read.
                    Data = new InfoContentData(MarkData.InfoCfg, buffer, offset);
                    break;
                case 1285:
                case 1287:
                case 2054:
                case 2065:
                case 2067:
                    Data = new InfoAttachedData(buffer, offset);
                    break;
                default:
                    break;
            }
        }

        public TextMarkData MarkData { get; protected set; }

        public int Size { get; protected set; }

        public IInfoData Data { get; protected set; }
    }

    /// <summary>
    /// 附件、研报资讯服务应答数据
    /// </summary>
    public class InfoAttachedData : IInfoData
    {
        public InfoAttachedData(byte[] buffer, int offset = 0)
        {
            // Takes every byte from offset to the end of the buffer, so any trailing data ends up
            // in Stream; an offset equal to buffer.Length gives an empty array.
            int length = buffer.Length - offset;
            Stream = new byte[length];
            Array.Copy(buffer, offset, Stream, 0, length);
        }

        public byte[] Stream { get; protected set; }
    }

    public class InfoAuthor
    {
        public InfoAuthor()
        {

        }

        /// <summary>
        /// Fixed byte sequence that InfoContentData decodes as GBK and uses as the end-of-content
        /// marker.
        /// </summary>
        public static readonly byte[] FlAG = new byte[] { 0x45, 0x42, 0x53, 0x43, 0x4E, 0x01, 0x02, 0x48, 0x53 };
    }

    public class InfoContentData : IInfoData
    {
        /// <param name="attached">所带的附件列表</param>
        public InfoContentData(string attached, byte[] buffer, int offset = 0)
        {
            // Each attachment takes an 82-byte slot at the end of the buffer, and its name is read
            // from the first 80 bytes of that slot.
            const int itemLength = 82;
            int length = buffer.Length;
            // With a null or empty attachment string, AttachedList stays null and the content runs
            // to the end of the buffer.
            if (attached != null && attached.Length > 0)
            {
                var array = attached.Split(new char[] { ';' });
                AttachedList = new List<AttachedIndex>(array.Length);
                // Slots are counted back from the end of the buffer: with a 1000-byte buffer and
                // "5;9", the content ends at 836 and the names are read at 836 and 918.
                length = buffer.Length - array.Length * itemLength;
                int offs = length;
                for (int i = 0; i < array.Length; i++)
                {
                    AttachedIndex ai = new AttachedIndex();
                    // int.Parse throws on any non-numeric entry, including the empty entry left by
                    // a trailing ';'.
                    ai.Id = int.Parse(array[i]);
                    var name = Encoding.GetEncoding("GBK").GetString(buffer, offs, itemLength - 2).Trim();
                    ai.Name = name;
                    AttachedList.Add(ai);
                    offs += itemLength;
                }
            }
            Content = Encoding.GetEncoding("GBK").GetString(buffer, offset, length - offset).Trim();
            var finalFlag = Encoding.GetEncoding("GBK").GetString(InfoAuthor.FlAG, 0, InfoAuthor.FlAG.Length);
            // Text from the marker onward is dropped; if the marker is absent, the whole decoded
            // text is kept.
            var index = Content.IndexOf(finalFlag);
            if (index != -1)
            {
                Content = Content.Substring(0, index);
            }
        }

        /// <summary>
        /// 是否有附件
        /// </summary>
        /// <returns></returns>
        public bool HasAttached()
        {
            bool state = false;
            if (AttachedList != null && AttachedList.Count > 0)
            {
                state = true;
            }
            return state;
        }

        /// <summary>
        /// Throws when AttachedList is null or the index is out of range, so check HasAttached
        /// first.
        /// </summary>
        public AttachedIndex GetAttached(int index)
        {
            return AttachedList[index];
        }

        /// <summary>
        /// 可能是Html格式内容，也可能是纯文本内容
        /// </summary>
        public string Content { get; protected set; }

        public List<AttachedIndex> AttachedList { get; protected set; }
    }

    public class InfoIndex
    {
        public const int LENGTH = 256;
        public const int ATTACHED_MAXCOUNT = 5;

        /// <summary>
        /// The fixed-width fields are read in order, skipping 16 bytes after Original and 7 after
        /// AuditNum; their sizes add up to exactly LENGTH.
        /// </summary>
        public InfoIndex(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            Type = buffer.GetByte(ref offset);
            Group = buffer.GetByte(ref offset);
            Market = buffer.GetByte(ref offset);
            Date = buffer.GetUInt32(ref offset);
            Time = buffer.GetUInt32(ref offset);
            Title = buffer.GetString(64, ref offset);
            FilePath = buffer.GetString(80, ref offset);
            Offset = buffer.GetUInt32(ref offset);
            Length = buffer.GetUInt32(ref offset);
            Author = buffer.GetString(8, ref offset);
            Original = buffer.GetString(12, ref offset);
            offset += 16;
            ColumnId = buffer.GetInt32(ref offset);
            Operator = buffer.GetInt32(ref offset);
            Level = buffer.GetInt32(ref offset);
            Attached = new int[ATTACHED_MAXCOUNT];
            for (int i = 0; i < Attached.Length; i++)
            {
                Attached[i] = buffer.GetInt32(ref offset);
            }
            DepartmentNum = buffer.GetInt32(ref offset);
            SendId = buffer.GetInt32(ref offset);
            ClickRatio = buffer.GetInt32(ref offset);
            AuditNum = buffer.GetInt32(ref offset);
            offset += 7;
            SubType = buffer.GetByte(ref offset);
            InfoType = buffer.GetByte(ref offset);
        }

        /// <summary>
        /// 是否有附件
        /// </summary>
        /// <returns></returns>
        public bool HasAttached()
        {
            bool state = false;
            if (GetAttachedCount() > 0)
            {
                state = true;
            }
            return state;
        }

        /// <summary>
        /// 获取附件个数
        /// </summary>
        /// <returns>附件个数</returns>
        public int GetAttachedCount()
        {
            // Counts the positive slots anywhere among the five; zero and negative values count as
            // empty.
            int count = 0;
            for (int i = 0; i < ATTACHED_MAXCOUNT; i++)
            {
                if (Attached[i] > 0)
                {
                    count++;
                }
            }
            return count;
        }

        public int GetAttachedNumber(int index)
        {
            return Attached[index];
        }

        public string GetAttachedConfig()
        {
            // Reads only the first GetAttachedCount slots, so it assumes the used slots come
            // first; for example, Attached {12, 34, 0, 0, 0} gives "12;34".
            StringBuilder sb = new StringBuilder();
            int num = GetAttachedCount();
            for (int i = 0; i < num; i++)
            {
                sb.Append(GetAttachedNumber(i));
                if (i < num - 1)
                {
                    sb.Append(";");
                }
            }
            return sb.ToString();
        }

        public byte Type { get; protected set; }

        public byte Group { get; protected set; }

        public byte Market { get; protected set; }

        public uint Date { get; protected set; }

        public uint Time { get; protected set; }

        public string Title { get; protected set; }

        public string FilePath { get; protected set; }

        /// <summary>
        /// Not part of the wire record; the caller sets it.
        /// </summary>
        public int Index { get; set; }

        public uint Offset { get; protected set; }

        public uint Length { get; protected set; }

        public string Author { get; protected set; }

        public string Original { get; protected set; }

        public Int32 ColumnId { get; protected set; }

        public Int32 Operator { get; protected set; }

        public Int32 Level { get; protected set; }

        public Int32[] Attached { get; protected set; }

        public Int32 DepartmentNum { get; protected set; }

        public Int32 SendId { get; protected set; }

        public Int32 ClickRatio { get; protected set; }

        public Int32 AuditNum { get; protected set; }

        public byte SubType { get; protected set; }

        public byte InfoType { get; protected set; }
    }

    public class InfoIndexData : IInfoData
    {
        public InfoIndexData(byte[] buffer, int offset = 0)
        {
            IndexHead = new InfoIndexHead(buffer, offset);
            offset += InfoIndexHead.LENGTH;

            Indexes = new List<InfoIndex>();
            // Reads as many whole 256-byte records as remain after the head, regardless of
            // IndexCount; for example, 600 remaining bytes give two records and the last 88 bytes
            // are ignored.
            while (InfoIndex.LENGTH <= (buffer.Length - offset))
            {
                var one = new InfoIndex(buffer, offset);
                offset += InfoIndex.LENGTH;
                Indexes.Add(one);
            }
        }

        public InfoIndexHead IndexHead { get; protected set; }

        public List<InfoIndex> Indexes { get; protected set; }
    }

    public class InfoIndexHead
    {
        /// <summary>
        /// The four fields read take 12 bytes; the last 4 of the 16 are not read.
        /// </summary>
        public const int LENGTH = 16;

        public InfoIndexHead(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            Mark = buffer.GetString(8, ref offset);
            MainVer = buffer.GetByte(ref offset);
            SubVer = buffer.GetByte(ref offset);
            IndexCount = buffer.GetInt16(ref offset);
        }

        public string Mark { get; protected set; }

        public byte MainVer { get; protected set; }

        public byte SubVer { get; protected set; }

        public Int16 IndexCount { get; protected set; }
    }
}
