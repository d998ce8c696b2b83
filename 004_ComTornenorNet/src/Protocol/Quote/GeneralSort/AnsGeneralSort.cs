/*
 * Parses a ranking answer: a SortType bit mask, an entry count and a minute count, then a block of
 * Size fixed 16-byte GeneralSortData entries for every set bit. GeneralSortData holds one list per
 * set bit, in the same order as SortTypeList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.GeneralSort
{
    public class AnsGeneralSort : QuoteAnswerData
    {
        public AnsGeneralSort(byte[] buffer, int offset = 0) : base(buffer, offset) { }
        public AnsGeneralSort(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset) { }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            SortType = buffer.GetInt16(ref offset);
            SortTypeList = new List<short>();
            // Tests bits 0 to 8 from lowest to highest, matching the nine flags of
            // ReqGeneralSort.SortTypeEnum; for example, SortType 0x0005 gives SortTypeList [1, 4]
            // and two blocks.
            short type = 1;
            for (int i = 0; i < 9; i++)
            {
                if ((SortType & type) != 0)
                {
                    SortTypeList.Add(type);
                }
                type <<= 1;
            }
            GeneralSortData = new List<List<GeneralSortData>>(SortTypeList.Count);
            Size = buffer.GetInt16(ref offset);
            MinuteCount = buffer.GetInt16(ref offset);
            // Two bytes after MinuteCount are skipped before the first entry.
            offset += 2;
            for (int i = 0; i < SortTypeList.Count; i++)
            {
                // SortData is replaced for each block, so after parsing it holds only the last
                // block, which is also the last list in GeneralSortData.
                SortData = new List<GeneralSortData>(Size);
                for (int j = 0; j < Size; j++)
                {
                    var set = new GeneralSortData(buffer, offset);
                    SortData.Add(set);
                    offset += set.Length;
                }
                GeneralSortData.Add(SortData);
            }
        }

        public short SortType { get; private set; }

        public short Size { get; private set; }

        public short MinuteCount { get; private set; }

        public List<GeneralSortData> SortData { get; private set; }

        public List<short> SortTypeList { get; private set; }

        public List<List<GeneralSortData>> GeneralSortData { get; private set; }
    }

    public class GeneralSortData
    {
        public const int LENGTH = 16;
        public GeneralSortData(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            CodeInfo = new CodeInfo(buffer, offset);
            // CodeInfo takes the first 8 bytes of the 16-byte entry; NewPrice and Value fill the
            // remaining 8.
            offset += 8;
            NewPrice = buffer.GetUInt32(ref offset);
            Value = buffer.GetInt32(ref offset);
        }

        public CodeInfo CodeInfo { get; protected set; }

        public uint NewPrice { get; protected set; }

        public int Value { get; protected set; }

        public int Length
        {
            get
            {
                return LENGTH;
            }
        }
    }
}
