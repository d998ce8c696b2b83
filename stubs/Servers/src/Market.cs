using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tornenor.Base.Common;

namespace Servers
{
    /// <summary>
    /// For the stand-in servers: the securities of ServersData/securities.json, grouped by the market types the client lists
    /// (Index, Sh, Sp), and the stand-in's trading clock.
    /// </summary>
    public class Market
    {
        /// <summary>
        /// Day 0 of the weekday count: a Monday.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(2000, 1, 3);

        public Market(string file)
        {
            var root = JObject.Parse(File.ReadAllText(file));
            Bourse = (string)root["Bourse"];
            Stocks = new List<StockInfo>();
            foreach (JObject type in root["Types"])
            {
                var codeType = CodeTypeOf((string)type["Type"]);
                foreach (JObject item in type["Securities"])
                {
                    Stocks.Add(new StockInfo(item, codeType, (string)type["Name"]));
                }
            }
        }

        public string Bourse { get; private set; }

        public List<StockInfo> Stocks { get; private set; }

        public StockInfo Find(string code)
        {
            return Stocks.FirstOrDefault(s => s.Code == code);
        }

        private static ushort CodeTypeOf(string type)
        {
            switch (type)
            {
                case "Index":
                    return MarketType.Index;
                case "Sh":
                    return MarketType.Sh;
                case "Sp":
                    return MarketType.Sp;
                default:
                    throw new InvalidDataException("unknown market type " + type);
            }
        }

        /// <summary>
        /// Trading day and session minute of this moment. On a weekend it is the close of Friday;
        /// before 09:30 it is minute 0 (the open), after 15:00 minute 240.
        /// </summary>
        public static void Now(out int day, out int minute)
        {
            var now = DateTime.Now;
            var date = now.Date;
            int t = now.Hour * 60 + now.Minute;
            if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
            {
                date = date.AddDays(date.DayOfWeek == DayOfWeek.Saturday ? -1 : -2);
                t = 24 * 60;
            }
            day = DayIndex(date);
            minute = t < 570 ? 0 : t < 690 ? t - 570 : t < 780 ? 120 : t < 900 ? 120 + t - 780 : StockInfo.DayMinutes;
        }

        public static int DayIndex(DateTime weekday)
        {
            int days = (weekday.Date - Epoch).Days;
            return days / 7 * 5 + days % 7;
        }

        public static DateTime DateOf(int day)
        {
            return Epoch.AddDays(day / 5 * 7 + day % 5);
        }

        public static uint YyyyMmDd(int day)
        {
            var date = DateOf(day);
            return (uint)(date.Year * 10000 + date.Month * 100 + date.Day);
        }

        /// <summary>
        /// Minutes after midnight of session minute m.
        /// </summary>
        public static int ClockOf(int minute)
        {
            return minute <= 120 ? 570 + minute : 780 + minute - 120;
        }

        /// <summary>
        /// Session minute m as HHmmss.
        /// </summary>
        public static int HhMmSs(int minute)
        {
            int clock = ClockOf(minute);
            return clock / 60 * 10000 + clock % 60 * 100;
        }
    }
}
