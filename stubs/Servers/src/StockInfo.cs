using System;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>
    /// For the stand-in servers: one security of ServersData/securities.json and its made-up
    /// price path. Every figure is a
    /// fixed function of the security's data (base price, volume, code), the trading day and the
    /// session minute, so answers differ per code, period and day and repeat exactly.
    /// </summary>
    public class StockInfo
    {
        /// <summary>
        /// Minutes of one session day: 09:30-11:30 and 13:00-15:00.
        /// </summary>
        public const int DayMinutes = 240;

        private readonly double _seed;

        public StockInfo(JObject item, ushort codeType, string typeName)
        {
            Code = (string)item["Code"];
            Name = (string)item["Name"];
            BasePrice = (double)item["Price"];
            Volume = (long)item["Volume"];
            Lot = (int?)item["Lot"] ?? 100;
            Step = (decimal?)item["Step"] ?? 0.01m;
            Product = (string)item["Product"] ?? Code;
            Issue = item["Issue"] as JObject;
            CodeType = codeType;
            TypeName = typeName;
            for (int i = 0; i < Code.Length; i++)
            {
                _seed += Code[i] * (i + 1) * 0.37;
            }
        }

        public string Code { get; private set; }

        public string Name { get; private set; }

        public ushort CodeType { get; private set; }

        public string TypeName { get; private set; }

        public double BasePrice { get; private set; }

        public long Volume { get; private set; }

        public int Lot { get; private set; }

        /// <summary>
        /// Smallest price change, in yuan.
        /// </summary>
        public decimal Step { get; private set; }

        public string Product { get; private set; }

        /// <summary>
        /// New-issue data of the security (the fields of a subscription info row), or null.
        /// </summary>
        public JObject Issue { get; private set; }

        public bool IsIndex
        {
            get { return (CodeType & 0x00FF) == 0; }
        }

        /// <summary>
        /// Close of trading day d (weekdays counted from 2000-01-03).
        /// </summary>
        public double Close(int d)
        {
            return Math.Round(BasePrice * (1 + 0.15 * Math.Sin(_seed + d / 29.0) + 0.04 * Math.Sin(_seed * 1.7 + d / 4.3)), 2);
        }

        public double PrevClose(int d)
        {
            return Close(d - 1);
        }

        /// <summary>
        /// Price at session minute m (0 = open, 240 = close) of day d.
        /// </summary>
        public double At(int d, int m)
        {
            double prev = Close(d - 1);
            double open = prev * (1 + 0.01 * Math.Sin(_seed * 2.3 + d * 1.9));
            if (m >= DayMinutes)
            {
                return Close(d);
            }
            double price = open + (Close(d) - open) * m / DayMinutes
                + prev * 0.012 * Math.Sin(Math.PI * m / DayMinutes) * Math.Sin(_seed + d * 0.37 + m / 7.0);
            return Math.Round(price, 2);
        }

        /// <summary>
        /// Volume traded in session minute m of day d.
        /// </summary>
        public long Vol(int d, int m)
        {
            return Math.Max(1, (long)(Volume / (double)DayMinutes * (1.2 + Math.Sin(_seed + d + m / 13.0))));
        }

        /// <summary>
        /// Open, high, low, close, volume and money of minutes from..to of day d.
        /// </summary>
        public Bar Bar(int d, int from, int to)
        {
            var bar = new Bar { Open = At(d, from), Close = At(d, to), High = double.MinValue, Low = double.MaxValue };
            for (int m = from; m <= to; m++)
            {
                double p = At(d, m);
                bar.High = Math.Max(bar.High, p);
                bar.Low = Math.Min(bar.Low, p);
                if (m > from || from == 0)
                {
                    long v = Vol(d, m);
                    bar.Volume += v;
                    bar.Money += v * p;
                }
            }
            return bar;
        }

        /// <summary>
        /// Average daily volume of the five days before day d.
        /// </summary>
        public long FiveDayVol(int d)
        {
            long sum = 0;
            for (int i = 1; i <= 5; i++)
            {
                sum += Bar(d - i, 0, DayMinutes).Volume;
            }
            return sum / 5;
        }
    }
}
