using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Servers
{
    /// <summary>
    /// Builds the answers of the stand-in quote servers. Each answer starts with the request's
    /// 16-byte DataHead (type, Key, PrivateKey as sent), then the body below; all numbers
    /// little-endian, prices in 1/1000 yuan, money in 100 yuan, texts GBK padded with zeros.
    /// <code>
    /// 0x0102 login        -> i32 (info length &lt;&lt; 2 | error 0), info text
    /// 0x0101 init         -> i16 1, i16 0, market: {20 name, u16 bourse, i16 types, u32 date, u32 crc,
    ///                        types x {20 name, u16 type, i16 total, i16 offset, i16 price unit,
    ///                        i16 total time, i16 current time, 12 x {i16 open, i16 close}}},
    ///                        i16 stocks, i16 0, stocks x {16 name, CodeInfo, u32 prev close, u32 five-day volume}
    /// 0x0201 realtime     -> i16 n, i16 0, n x RealTimeData {CodeInfo, other 24, snapshot 112}
    /// 0x0301 trend        -> i16 n, i16 0, other 24, snapshot 112, n x {u32 price, u32 total}
    /// 0x0304 history trend-> u32 date, u32 prev close, snapshot 112, i16 n, i16 0,
    ///                        n x {u32 price, u32 total, f32 average, u32 buy, u32 sell}
    /// 0x0402 candles      -> i32 n, n x {u32 date, open, high, low, close, u32 money, u32 volume, i32 0}
    /// 0x0205 general sort -> i16 mask, i16 n, i16 minutes, i16 0, per mask bit n x {CodeInfo, u32 price, i32 value}
    /// 0x0601/0x0603 ticks -> i16 n, i16 0, n x {i32 HHmmss, u32 price, u32 total, u32 count}
    /// 0x0612 price ticks  -> i16 n, i16 0, n x {u32 price, u32 volume, u32 count}
    /// 0x0902 server time  -> i32 yyyyMMdd, i32 HHmmss
    /// 0x0A01 push         -> i16 n, i16 0, n x RealTimeData
    /// </code>
    /// </summary>
    public class QuoteBook
    {
        private static readonly Encoding Gbk;

        private readonly Market _market;

        static QuoteBook()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Gbk = Encoding.GetEncoding("GBK");
        }

        public QuoteBook(Market market)
        {
            _market = market;
        }

        /// <summary>
        /// The answer body for a request, or null for a request it does not answer.
        /// </summary>
        public byte[] Answer(byte[] head, byte[] request)
        {
            ushort type = BitConverter.ToUInt16(head, 0);
            int day, minute;
            Market.Now(out day, out minute);
            var w = Begin(head);
            switch (type)
            {
                case 0x0102:
                case 0x0107:
                case 0x0108:
                case 0x0109:
                case 0x010A:
                case 0x0120:
                    var info = Gbk.GetBytes(_market.Bourse);
                    w.Write(info.Length << 2);
                    w.Write(info);
                    break;
                case 0x0101:
                    WriteInit(w, day, minute);
                    break;
                case 0x0201:
                    WriteRealTimes(w, Codes(request, 0), day, minute);
                    break;
                case 0x0301:
                    WriteTrend(w, StockAt(request, 0), day, minute);
                    break;
                case 0x0304:
                    WriteHisTrend(w, StockAt(request, 0), BitConverter.ToInt64(request, 8), day, minute);
                    break;
                case 0x0402:
                    WriteCandles(w, StockAt(request, 12), request, day, minute);
                    break;
                case 0x0205:
                    WriteGeneralSort(w, request, day, minute);
                    break;
                case 0x0601:
                    WriteTicks(w, Ticks(StockAt(request, 0), day, minute));
                    break;
                case 0x0603:
                    var ticks = Ticks(StockAt(request, 0), day, minute);
                    WriteTicks(w, ticks.Skip(Math.Max(0, ticks.Count - BitConverter.ToInt32(request, 8))).ToList());
                    break;
                case 0x0612:
                    WritePriceTicks(w, StockAt(request, 0), request, day, minute);
                    break;
                case 0x0902:
                    var now = DateTime.Now;
                    w.Write(now.Year * 10000 + now.Month * 100 + now.Day);
                    w.Write(now.Hour * 10000 + now.Minute * 100 + now.Second);
                    break;
                default:
                    return null;
            }
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        /// <summary>
        /// A push (0x0A01) of the current data of the codes, under the given head.
        /// </summary>
        public byte[] Push(byte[] head, List<StockInfo> stocks)
        {
            int day, minute;
            Market.Now(out day, out minute);
            var w = Begin(head);
            WriteRealTimes(w, stocks, day, minute);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        /// <summary>
        /// The securities named by the 8-byte CodeInfos from offset on; unknown codes are left out.
        /// </summary>
        public List<StockInfo> Codes(byte[] request, int offset)
        {
            var list = new List<StockInfo>();
            for (; offset + 8 <= request.Length; offset += 8)
            {
                var stock = StockAt(request, offset);
                if (stock != null)
                {
                    list.Add(stock);
                }
            }
            return list;
        }

        private StockInfo StockAt(byte[] request, int offset)
        {
            if (request.Length < offset + 8)
            {
                return null;
            }
            return _market.Find(Gbk.GetString(request, offset + 2, 6).TrimEnd('\0'));
        }

        private static BinaryWriter Begin(byte[] head)
        {
            var w = new BinaryWriter(new MemoryStream());
            w.Write(head, 0, 16);
            return w;
        }

        private static void Text(BinaryWriter w, string text, int length)
        {
            var bytes = new byte[length];
            var src = Gbk.GetBytes(text ?? "");
            Array.Copy(src, bytes, Math.Min(src.Length, length));
            w.Write(bytes);
        }

        private static uint Price(double yuan)
        {
            return (uint)Math.Round(yuan * 1000);
        }

        private static uint Clip(double value)
        {
            return (uint)Math.Max(0, Math.Min(uint.MaxValue, Math.Round(value)));
        }

        private static void Code(BinaryWriter w, StockInfo stock)
        {
            w.Write(stock.CodeType);
            Text(w, stock.Code, 6);
        }

        private void WriteInit(BinaryWriter w, int day, int minute)
        {
            var types = _market.Stocks.GroupBy(s => s.CodeType).ToList();
            uint crc = 0;
            _market.Stocks.ForEach(s => crc = crc * 31 + (uint)s.Code.GetHashCode() + (uint)s.CodeType);
            w.Write((short)1);
            w.Write((short)0);
            Text(w, _market.Bourse, 20);
            w.Write((ushort)(_market.Stocks[0].CodeType & 0xFF00));
            w.Write((short)types.Count);
            w.Write(Market.YyyyMmDd(day));
            w.Write(crc);
            int offset = 0;
            foreach (var type in types)
            {
                Text(w, type.First().TypeName, 20);
                w.Write(type.Key);
                w.Write((short)type.Count());
                w.Write((short)offset);
                w.Write((short)1000);
                w.Write((short)StockInfo.DayMinutes);
                w.Write((short)minute);
                var times = new short[] { 570, 690, 780, 900 };
                for (int i = 0; i < 12; i++)
                {
                    w.Write(i < 2 ? times[i * 2] : (short)-1);
                    w.Write(i < 2 ? times[i * 2 + 1] : i == 11 ? (short)2 : (short)-1);
                }
                offset += type.Count();
            }
            var stocks = types.SelectMany(t => t).ToList();
            w.Write((short)stocks.Count);
            w.Write((short)0);
            foreach (var stock in stocks)
            {
                Text(w, stock.Name, 16);
                Code(w, stock);
                w.Write(Price(stock.PrevClose(day)));
                w.Write(Clip(stock.FiveDayVol(day)));
            }
        }

        private void WriteRealTimes(BinaryWriter w, List<StockInfo> stocks, int day, int minute)
        {
            w.Write((short)stocks.Count);
            w.Write((short)0);
            foreach (var stock in stocks)
            {
                Code(w, stock);
                WriteOther(w, stock, day, minute);
                WriteSnapshot(w, stock, day, minute);
            }
        }

        /// <summary>
        /// 24 bytes: i32 time HHmmss, u32 last volume, u32 outside, u32 inside, 8 reserved.
        /// </summary>
        private static void WriteOther(BinaryWriter w, StockInfo stock, int day, int minute)
        {
            long outside = 0, inside = 0;
            for (int m = 0; m <= minute; m++)
            {
                if (m == 0 || stock.At(day, m) >= stock.At(day, m - 1))
                {
                    outside += stock.Vol(day, m);
                }
                else
                {
                    inside += stock.Vol(day, m);
                }
            }
            w.Write(Market.HhMmSs(minute));
            w.Write(Clip(stock.Vol(day, minute)));
            w.Write(Clip(outside));
            w.Write(Clip(inside));
            w.Write(0L);
        }

        /// <summary>
        /// 112 bytes: open, high, low, last, volume, f32 money, then for a security five bids and
        /// five asks {u32 price, u32 volume}, u32 lot, 4 reserved; for an index i16 rising,
        /// falling and unchanged counts, 82 reserved.
        /// </summary>
        private void WriteSnapshot(BinaryWriter w, StockInfo stock, int day, int minute)
        {
            var bar = stock.Bar(day, 0, minute);
            w.Write(Price(bar.Open));
            w.Write(Price(bar.High));
            w.Write(Price(bar.Low));
            w.Write(Price(bar.Close));
            w.Write(Clip(bar.Volume));
            w.Write((float)bar.Money);
            if (stock.IsIndex)
            {
                var others = _market.Stocks.Where(s => !s.IsIndex).Select(s => Math.Sign(s.At(day, minute) - s.PrevClose(day))).ToList();
                w.Write((short)others.Count(x => x > 0));
                w.Write((short)others.Count(x => x < 0));
                w.Write((short)others.Count(x => x == 0));
                w.Write(new byte[82]);
                return;
            }
            for (int side = -1; side <= 1; side += 2)
            {
                for (int i = 1; i <= 5; i++)
                {
                    w.Write(Price(bar.Close + side * 0.01 * i));
                    w.Write(Clip(stock.Vol(day, (minute + i * 7 + side) % StockInfo.DayMinutes) / 10 * 10));
                }
            }
            w.Write((uint)stock.Lot);
            w.Write(0);
        }

        private void WriteTrend(BinaryWriter w, StockInfo stock, int day, int minute)
        {
            int n = stock == null ? 0 : minute + 1;
            w.Write((short)n);
            w.Write((short)0);
            if (stock == null)
            {
                w.Write(new byte[24 + 112]);
                return;
            }
            WriteOther(w, stock, day, minute);
            WriteSnapshot(w, stock, day, minute);
            long total = 0;
            for (int m = 0; m < n; m++)
            {
                total += stock.Vol(day, m);
                w.Write(Price(stock.At(day, m)));
                w.Write(Clip(total));
            }
        }

        /// <summary>
        /// The day is yyyyMMdd, or a count of days back (0 today; the sign is ignored).
        /// </summary>
        private void WriteHisTrend(BinaryWriter w, StockInfo stock, long date, int today, int minute)
        {
            int day = date > 19000000
                ? Market.DayIndex(new DateTime((int)(date / 10000), (int)(date / 100 % 100), (int)(date % 100)))
                : today - (int)Math.Abs(date);
            int last = day == today ? minute : StockInfo.DayMinutes;
            w.Write(Market.YyyyMmDd(day));
            if (stock == null)
            {
                w.Write(new byte[4 + 112 + 4]);
                return;
            }
            w.Write(Price(stock.PrevClose(day)));
            WriteSnapshot(w, stock, day, last);
            w.Write((short)(last + 1));
            w.Write((short)0);
            long total = 0;
            double money = 0;
            for (int m = 0; m <= last; m++)
            {
                long v = stock.Vol(day, m);
                double p = stock.At(day, m);
                total += v;
                money += v * p;
                w.Write(Price(p));
                w.Write(Clip(total));
                w.Write((float)(money / total));
                w.Write(Clip(v * 0.6));
                w.Write(Clip(v - Math.Round(v * 0.6)));
            }
        }

        /// <summary>
        /// Request: i16 period count, i16 size, i32 begin, i16 day, u16 period, CodeInfo. The
        /// period is 0x10 day, 0x80 week, 0x90 month, or minutes: 0xC0 1, 0x30 5, 0x40 15, 0x50 30,
        /// 0x60 60. Bars (oldest first) carry yyyyMMdd, minute bars yyMMddHHmm of their end;
        /// begin skips that many of the newest bars. One bar more than needed is built, so the
        /// oldest bar sent is whole.
        /// </summary>
        private static void WriteCandles(BinaryWriter w, StockInfo stock, byte[] request, int today, int minute)
        {
            int count = BitConverter.ToInt16(request, 8);
            if (count <= 0)
            {
                count = BitConverter.ToInt16(request, 2);
            }
            int begin = Math.Max(0, BitConverter.ToInt32(request, 4));
            ushort period = BitConverter.ToUInt16(request, 10);
            int span;
            switch (period)
            {
                case 0xC0: span = 1; break;
                case 0x30: span = 5; break;
                case 0x40: span = 15; break;
                case 0x50: span = 30; break;
                case 0x60: span = 60; break;
                default: span = 0; break;
            }
            var bars = new List<Bar>();
            int lastKey = -1;
            for (int day = today; stock != null && day > 0 && bars.Count <= count + begin; day--)
            {
                int last = day == today ? minute : StockInfo.DayMinutes;
                if (span > 0)
                {
                    var date = Market.DateOf(day);
                    for (int end = (last + span - 1) / span * span; end > 0 && bars.Count <= count + begin; end -= span)
                    {
                        var bar = stock.Bar(day, end - span, Math.Min(end, last));
                        int clock = Market.ClockOf(end);
                        bar.Date = (uint)((date.Year % 100) * 100000000 + date.Month * 1000000 + date.Day * 10000 + clock / 60 * 100 + clock % 60);
                        bars.Add(bar);
                    }
                    continue;
                }
                var dayBar = stock.Bar(day, 0, last);
                dayBar.Date = Market.YyyyMmDd(day);
                int key = PeriodKey(period, day);
                if (bars.Count > 0 && key == lastKey)
                {
                    var bar = bars[bars.Count - 1];
                    bar.Open = dayBar.Open;
                    bar.High = Math.Max(bar.High, dayBar.High);
                    bar.Low = Math.Min(bar.Low, dayBar.Low);
                    bar.Volume += dayBar.Volume;
                    bar.Money += dayBar.Money;
                    continue;
                }
                lastKey = key;
                bars.Add(dayBar);
            }
            bars = bars.Skip(begin).Take(count).Reverse().ToList();
            w.Write(bars.Count);
            foreach (var bar in bars)
            {
                w.Write(bar.Date);
                w.Write(Price(bar.Open));
                w.Write(Price(bar.High));
                w.Write(Price(bar.Low));
                w.Write(Price(bar.Close));
                w.Write(Clip(bar.Money / 100));
                w.Write(Clip(bar.Volume));
                w.Write(0);
            }
        }

        /// <summary>
        /// Days with the same key fall into one bar: the week for 0x80, the month for 0x90.
        /// </summary>
        private static int PeriodKey(ushort period, int day)
        {
            if (period == 0x80)
            {
                return day / 5;
            }
            if (period == 0x90)
            {
                var date = Market.DateOf(day);
                return date.Year * 12 + date.Month;
            }
            return day;
        }

        /// <summary>
        /// Request: u16 market, i16 count, u16 sort mask, i16 minutes. One block per mask bit, low
        /// bit first: 1 rise, 2 fall, 4 five-minute rise, 8 five-minute fall, 16 bid ratio high,
        /// 32 bid ratio low, 64 amplitude, 128 volume ratio, 256 money. Values are percent x 100
        /// (ratios x 100, money in 100 yuan).
        /// </summary>
        private void WriteGeneralSort(BinaryWriter w, byte[] request, int day, int minute)
        {
            ushort market = BitConverter.ToUInt16(request, 0);
            int count = BitConverter.ToInt16(request, 2);
            ushort mask = BitConverter.ToUInt16(request, 4);
            var stocks = _market.Stocks.Where(s => s.CodeType == market).ToList();
            if (stocks.Count == 0)
            {
                stocks = _market.Stocks.Where(s => !s.IsIndex && (s.CodeType & 0xFF00) == (market & 0xFF00)).ToList();
            }
            int n = count > 0 ? Math.Min(count, stocks.Count) : stocks.Count;
            w.Write((short)mask);
            w.Write((short)n);
            w.Write(BitConverter.ToInt16(request, 6));
            w.Write((short)0);
            for (int bit = 0; bit < 9; bit++)
            {
                if ((mask & (1 << bit)) == 0)
                {
                    continue;
                }
                var ranked = stocks.Select(s => new { Stock = s, Value = SortValue(s, bit, day, minute) });
                ranked = bit % 2 == 1 && bit < 6 ? ranked.OrderBy(r => r.Value) : ranked.OrderByDescending(r => r.Value);
                foreach (var r in ranked.Take(n))
                {
                    Code(w, r.Stock);
                    w.Write(Price(r.Stock.At(day, minute)));
                    w.Write(r.Value);
                }
            }
        }

        private static int SortValue(StockInfo s, int bit, int day, int minute)
        {
            double last = s.At(day, minute);
            double prev = s.PrevClose(day);
            switch (bit)
            {
                case 0:
                case 1:
                    return (int)Math.Round((last - prev) / prev * 10000);
                case 2:
                case 3:
                    double before = s.At(day, Math.Max(0, minute - 5));
                    return (int)Math.Round((last - before) / before * 10000);
                case 4:
                case 5:
                    long bids = 0, asks = 0;
                    for (int i = 1; i <= 5; i++)
                    {
                        bids += s.Vol(day, (minute + i * 7 - 1) % StockInfo.DayMinutes) / 10 * 10;
                        asks += s.Vol(day, (minute + i * 7 + 1) % StockInfo.DayMinutes) / 10 * 10;
                    }
                    return (int)Math.Round((bids - asks) * 10000.0 / Math.Max(1, bids + asks));
                case 6:
                    var bar = s.Bar(day, 0, minute);
                    return (int)Math.Round((bar.High - bar.Low) / prev * 10000);
                case 7:
                    return (int)Math.Round(s.Bar(day, 0, minute).Volume * (double)StockInfo.DayMinutes / Math.Max(1, s.FiveDayVol(day)) / Math.Max(1, minute) * 100);
                default:
                    return (int)Math.Min(int.MaxValue, Math.Round(s.Bar(day, 0, minute).Money / 100));
            }
        }

        /// <summary>
        /// One trade a minute from the open to this minute: {time, price, running volume, running count}.
        /// </summary>
        private static List<long[]> Ticks(StockInfo stock, int day, int minute)
        {
            var ticks = new List<long[]>();
            long total = 0;
            for (int m = 0; stock != null && m <= minute; m++)
            {
                total += stock.Vol(day, m);
                ticks.Add(new long[] { Market.HhMmSs(m), Price(stock.At(day, m)), total, m + 1, stock.Vol(day, m) });
            }
            return ticks;
        }

        private static void WriteTicks(BinaryWriter w, List<long[]> ticks)
        {
            w.Write((short)ticks.Count);
            w.Write((short)0);
            foreach (var t in ticks)
            {
                w.Write((int)t[0]);
                w.Write((uint)t[1]);
                w.Write(Clip(t[2]));
                w.Write((uint)t[3]);
            }
        }

        /// <summary>
        /// Request: CodeInfo, i16 from minute, i16 offset, i16 count (0 all). Volume and trade
        /// count per price from that minute on, highest price first.
        /// </summary>
        private static void WritePriceTicks(BinaryWriter w, StockInfo stock, byte[] request, int day, int minute)
        {
            int from = BitConverter.ToInt16(request, 8);
            int skip = Math.Max(0, (int)BitConverter.ToInt16(request, 10));
            int take = BitConverter.ToInt16(request, 12);
            var levels = Ticks(stock, day, minute).Skip(Math.Max(0, from))
                .GroupBy(t => t[1])
                .OrderByDescending(g => g.Key)
                .Skip(skip)
                .ToList();
            if (take > 0)
            {
                levels = levels.Take(take).ToList();
            }
            w.Write((short)levels.Count);
            w.Write((short)0);
            foreach (var level in levels)
            {
                w.Write((uint)level.Key);
                w.Write(Clip(level.Sum(t => t[4])));
                w.Write((uint)level.Count());
            }
        }
    }
}
