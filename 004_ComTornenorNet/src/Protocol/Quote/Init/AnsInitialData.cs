/*
 * Handles market initialisation. AnsInitialData reads a market count and an option, then one
 * variable-length OneMarketData per market. Each market is a CommBourseInfo with its 80-byte
 * StockType records, then a stock count and 32-byte StockInitInfo records linked into a Prev/Next
 * chain. ReqInitSrv and ReqSimpleInitSrv build request bodies from per-market CRC entries
 * (ServerCompare and MarketCRC). TypeTime and TypeTimeUnion decode open/close pairs in which -1
 * marks an unused slot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Com.Tornenor.Net.Utilities;

namespace Com.Tornenor.Net.Protocol.Quote.Init
{
    public class AnsInitialData : QuoteAnswerData
    {
        public AnsInitialData(byte[] buffer, int offset = 0) : base(buffer, offset) { }
        public AnsInitialData(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset) { }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            // Size and Option form a 4-byte prefix and Size markets follow; a negative Size makes
            // the List capacity argument throw.
            Size = buffer.GetInt16(ref offset);
            Option = buffer.GetInt16(ref offset);
            MarketData = new List<OneMarketData>(Size);
            for (int i = 0; i < Size; i++)
            {
                var one = new OneMarketData(buffer, offset);
                // Markets differ in length, so the offset moves by each parsed market's own
                // Length.
                offset += one.Length;
                MarketData.Add(one);
            }
        }

        public Int16 Size { get; protected set; }

        public Int16 Option { get; protected set; }

        public List<OneMarketData> MarketData { get; protected set; }
    }

    public class AnsServerInfo : QuoteAnswerData
    {
        public AnsServerInfo(byte[] buffer, int offset = 0) : base(buffer, offset) { }
        public AnsServerInfo(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset) { }

        protected override void Construct(byte[] buffer, int offset)
        {
            base.Construct(buffer, offset);
            // Fixed layout: a 32-byte name, a 12-byte serial and three 32-bit counters.
            ServerName = buffer.GetString(32, ref offset);
            Serial = buffer.GetString(12, ref offset);
            TotalCount = buffer.GetUInt32(ref offset);
            TodayCount = buffer.GetUInt32(ref offset);
            CurrentCount = buffer.GetUInt32(ref offset);
        }

        public string ServerName { get; protected set; }

        public string Serial { get; protected set; }

        public uint TotalCount { get; protected set; }

        public uint TodayCount { get; protected set; }

        public uint CurrentCount { get; protected set; }
    }

    /// <summary>
    /// No Construct override is declared here, so this class does not fill its own properties from
    /// the buffer.
    /// </summary>
    public class AnsSimpleInitInfo : QuoteAnswerData
    {
        public AnsSimpleInitInfo(byte[] buffer, int offset = 0) : base(buffer, offset) { }
        public AnsSimpleInitInfo(DataHead dataHead, byte[] buffer, int offset = 0) : base(dataHead, buffer, offset) { }

        public Int16 MarketSize { get; protected set; }

        public byte Version { get; protected set; }

        public uint CRC { get; protected set; }

        public Int16 ClassifySize { get; protected set; }

        public List<MarketCRC> CRCList { get; protected set; }

        public List<CodeInfo> CodeInfos { get; protected set; }
    }

    public class CommBourseInfo
    {
        public CommBourseInfo(byte[] buffer, int offset = 0)
        {
            int start = offset;
            // The fixed head is 20 + 2 + 2 + 4 + 4 = 32 bytes, followed by Count StockType records
            // of 80 bytes each, so a Count of 3 gives a Length of 272.
            TypeName = buffer.GetString(20, ref offset);
            MarketType = buffer.GetUInt16(ref offset);
            Count = buffer.GetInt16(ref offset);
            Date = buffer.GetUInt32(ref offset);
            CRC = buffer.GetUInt32(ref offset);
            Types = new List<StockType>(Count);
            for (int i = 0; i < Count; i++)
            {
                var one = new StockType(buffer, offset);
                Types.Add(one);
                offset += StockType.LENGTH;
            }
            // Callers use Length to find the next field after this block.
            Length = offset - start;
        }

        public string TypeName { get; protected set; }
        public ushort MarketType { get; protected set; }
        public Int16 Count { get; protected set; }
        public uint Date { get; protected set; }
        public uint CRC { get; protected set; }

        public List<StockType> Types { get; protected set; }

        public int Length { get; private set; }
    }

    public class MarketCRC
    {
        /// <summary>
        /// A 2-byte market type followed by a 4-byte CRC.
        /// </summary>
        public const int LENGTH = 6;

        public MarketCRC(ushort type, uint crc)
        {
            this.Type = type;
            this.CRC = crc;
        }

        public MarketCRC(byte[] buffer, int offset = 0)
        {
            Type = buffer.GetUInt16(ref offset);
            CRC = buffer.GetUInt32(ref offset);
            
        }

        public byte[] GetBytes()
        {
            var buffer = new byte[LENGTH];
            int offset = 0;
            Type.CopyTo(buffer, ref offset);
            CRC.CopyTo(buffer, ref offset);
            return buffer;
        }

        public UInt16 Type { get; protected set; }

        public uint CRC { get; protected set; }
    }

    public class OneMarketData
    {
        public OneMarketData(byte[] buffer, int offset = 0)
        {
            // Length covers the CommBourseInfo, the 4 bytes of Size and Reserved, and 32 bytes per
            // stock; a 272-byte market info with 10 stocks gives 596.
            var start = offset;
            Info = new CommBourseInfo(buffer, offset);
            offset += Info.Length;
            Size = buffer.GetInt16(ref offset);
            Reserved = buffer.GetInt16(ref offset);
            StockInfos = new List<StockInitInfo>(Size);
            // Stocks are chained in buffer order within this market only: the first keeps Prev
            // null and the last keeps Next null.
            StockInitInfo prev = null;
            for (int i = 0; i < Size; i++)
            {
                var one = new StockInitInfo(buffer, offset);
                offset += StockInitInfo.LENGTH;
                StockInfos.Add(one);
                one.Prev = prev;
                if (prev != null)
                {
                    prev.Next = one;
                }
                prev = one;
            }
            Length = offset - start;
        }

        public CommBourseInfo Info { get; protected set; }
        public Int16 Size { get; protected set; }
        public Int16 Reserved { get; protected set; }
        public List<StockInitInfo> StockInfos { get; protected set; }

        public int Length { get; private set; }
    }

    public class ReqInitSrv : IQuoteRequest
    {
        public ReqInitSrv()
        {
            ServerCompares = new List<ServerCompare>();
        }
        /// <summary>
        /// Written exactly as given and not kept in step with ServerCompares, so callers must set
        /// it themselves.
        /// </summary>
        public Int16 SrvCompareSize { get; set; }

        public List<ServerCompare> ServerCompares { get; private set; }

        public void AddServerCompare(ServerCompare serverCompare)
        {
            ServerCompares.Add(serverCompare);
        }

        public byte[] GetBytes()
        {
            byte[] buffer = new byte[Length];
            int offset = 0;
            SrvCompareSize.CopyTo(buffer, ref offset);
            // The two bytes after SrvCompareSize stay zero, making the four-byte prefix that
            // Length counts.
            offset += 2;
            for (int i = 0; i < ServerCompares.Count; i++)
            {
                // Array.CopyTo does not advance offset, hence the explicit step by
                // ServerCompare.LENGTH.
                ServerCompares[i].GetBytes().CopyTo(buffer, offset);
                offset += ServerCompare.LENGTH;
            }
            return buffer;
        }

        public int Length
        {
            get
            {
                // Four prefix bytes plus 8 per entry, so two entries give 20 bytes.
                return sizeof(Int32) + ServerCompare.LENGTH * ServerCompares.Count;
            }
        }
    }

    public class ReqSimpleInitSrv : IQuoteRequest
    {
        public ReqSimpleInitSrv()
        {
            CRCList = new List<MarketCRC>();
        }

        public List<MarketCRC> CRCList { get; protected set; }

        public void AddMarketCRC(ushort codeType, uint crc)
        {
            CRCList.Add(new MarketCRC(codeType, crc));
        }

        public byte[] GetBytes()
        {
            // There is no count prefix: the body is the CRC entries back to back, 6 bytes each,
            // and an empty list gives a zero-length array.
            byte[] buffer = new byte[Length];
            int offset = 0;
            for (int i = 0; i < CRCList.Count; i++)
            {
                CRCList[i].GetBytes().CopyTo(buffer, offset);
                offset += MarketCRC.LENGTH;
            }
            return buffer;
        }

        public int Length
        {
            get { return CRCList.Count * MarketCRC.LENGTH; }
        }
    }

    public class ServerCompare
    {
        /// <summary>
        /// Bourse (2), Reserved (2) and CRC (4) bytes; Reserved is never assigned here, so it stays
        /// 0.
        /// </summary>
        public const int LENGTH = 8;
        public ServerCompare(ushort bourse, uint crc)
        {
            Bourse = bourse;
            CRC = crc;
        }

        public byte[] GetBytes()
        {
            var buffer = new byte[LENGTH];
            int offset = 0;
            Bourse.CopyTo(buffer, ref offset);
            Reserved.CopyTo(buffer, ref offset);
            CRC.CopyTo(buffer, ref offset);
            return buffer;
        }

        public ushort Bourse { get; protected set; }

        public short Reserved { get; protected set; }

        public uint CRC { get; protected set; }
    }

    public class StockInitInfo
    {
        public const int LENGTH = 32;
        public StockInitInfo(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            // A 16-byte name, an 8-byte CodeInfo, then PrevClose and FiveDayVol fill the 32 bytes.
            StockName = buffer.GetString(16, ref offset);
            Code = new CodeInfo(buffer, offset);
            offset += 8;
            PrevClose = buffer.GetUInt32(ref offset);
            FiveDayVol = buffer.GetUInt32(ref offset);
        }

        public string StockName { get; protected set; }

        public CodeInfo Code { get; protected set; }

        public uint PrevClose { get; protected set; }

        public uint FiveDayVol { get; protected set; }

        public List<string> StockPyList { get; set; }

        /// <summary>
        /// The first entry of StockPyList, or an empty string when the list is null or empty.
        /// </summary>
        public string StockPinyin
        {
            get
            {
                if (StockPyList == null || StockPyList.Count == 0)
                {
                    return string.Empty;
                }
                return StockPyList[0];
            }
        }

        public StockInitInfo Prev { get; set; }

        public StockInitInfo Next { get; set; }

        public override string ToString()
        {
            return StockName;
        }
    }

    public class StockType
    {
        /// <summary>
        /// 32 bytes of name and counters, plus twelve 4-byte TypeTime slots.
        /// </summary>
        public const int LENGTH = 80;
        public const int TIMES_SIZE = 12;

        public StockType(byte[] buffer, int offset = 0)
            : this()
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            TypeName = buffer.GetString(20, ref offset);
            Type = buffer.GetUInt16(ref offset);
            Total = buffer.GetInt16(ref offset);
            Offset = buffer.GetInt16(ref offset);
            PriceUnit = buffer.GetInt16(ref offset);
            TotalTime = buffer.GetInt16(ref offset);
            CurrentTime = buffer.GetInt16(ref offset);
            for (int i = 0; i < TIMES_SIZE; i++)
            {
                var one = new TypeTime(buffer, offset);
                offset += TypeTime.LENGTH;
                Times.Add(one);
            }
        }

        public StockType()
        {
            // Creates an empty list with room for twelve entries; only the buffer constructor
            // fills it.
            Times = new List<TypeTime>(TIMES_SIZE);
        }

        public string TypeName { get; protected set; }
        public ushort Type { get; protected set; }
        public Int16 Total { get; protected set; }
        public Int16 Offset { get; protected set; }
        public Int16 PriceUnit { get; protected set; }
        public Int16 TotalTime { get; protected set; }
        public Int16 CurrentTime { get; protected set; }
        public List<TypeTime> Times { get; protected set; }

        /// <summary>
        /// Taken from the CloseTime of the twelfth time slot, with 2 used when that slot is null or
        /// holds -1. It needs all twelve slots, so a StockType made with the parameterless
        /// constructor throws here.
        /// </summary>
        public Int16 PriceDecimal
        {
            get
            {
                var time = Times[11];
                if (time == null || time.CloseTime == -1)
                {
                    return 2;
                }
                return time.CloseTime;
            }
        }
        public override string ToString()
        {
            return TypeName;
        }
    }

    public class TypeTime
    {
        public const int LENGTH = 4;
        /// <summary>
        /// -1 in both fields marks an unused slot, which IsAvailable tests for.
        /// </summary>
        public TypeTime() : this(-1, -1) { }
        public TypeTime(byte[] buffer, int offset = 0)
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            OpenTime = buffer.GetInt16(ref offset);
            CloseTime = buffer.GetInt16(ref offset);
        }

        public TypeTime(Int16 openTime, Int16 closeTime)
        {
            OpenTime = openTime;
            CloseTime = closeTime;
        }

        public bool IsAvailable()
        {
            return OpenTime != -1 && CloseTime != -1;
        }

        /// <summary>
        /// The plain difference of the two values, so open 570 and close 690 give 120; it does not
        /// check IsAvailable first.
        /// </summary>
        public Int16 GetDist()
        {
            return (Int16)(CloseTime - OpenTime);
        }

        public Int16 OpenTime { get; protected set; }
        public Int16 CloseTime { get; protected set; }

        public int Length { get { return LENGTH; } }

        public override string ToString()
        {
            return "[" + OpenTime + ", " + CloseTime + "]";
        }
    }

    public class TypeTimeUnion
    {
        /// <summary>
        /// Four 2-byte times, nine 4-byte TypeTime pairs, then Reserved and PriceDecimal: 8 + 36 +
        /// 4 = 48 bytes.
        /// </summary>
        public const int LENGTH = 48;
        public TypeTimeUnion()
        {
            Times = new List<TypeTime>(9);
        }

        public TypeTimeUnion(byte[] buffer, int offset = 0)
            : this()
        {
            BufferUtilities.CheckBuffer(buffer, GetType(), offset, LENGTH);
            HeadOpenTime = buffer.GetInt16(ref offset);
            HeadCloseTime = buffer.GetInt16(ref offset);
            AfterOpenTime = buffer.GetInt16(ref offset);
            AfterCloseTime = buffer.GetInt16(ref offset);
            for (int i = 0; i < 9; i++)
            {
                TypeTime once = new TypeTime(buffer, offset);
                Times.Add(once);
                offset += 4;
            }
            Reserved = buffer.GetInt16(ref offset);
            PriceDecimal = buffer.GetInt16(ref offset);
        }

        public short HeadOpenTime { get; protected set; }

        public short HeadCloseTime { get; protected set; }

        public short AfterOpenTime { get; protected set; }

        public short AfterCloseTime { get; protected set; }

        public List<TypeTime> Times { get; protected set; }

        public short Reserved { get; protected set; }

        public short PriceDecimal { get; protected set; }
    }
}
