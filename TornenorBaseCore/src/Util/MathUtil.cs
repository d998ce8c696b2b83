using System;

namespace Tornenor.Base.Util
{
    /// <summary>
    /// Indicator maths. Every Calc* output has one value per input bar (index i belongs to bar i),
    /// NaN where the window is not yet full. A window whose highest and lowest value are equal
    /// gives the neutral value 50.
    /// </summary>
    public static class MathUtil
    {
        /// <summary>
        /// The highest value of vals[start..end), NaN skipped; callers pass start + number of items
        /// as end, which is clamped to count and to the array. double.MinValue when the range
        /// holds no value.
        /// </summary>
        public static double GetHighest(double[] vals, int start, int end, int count)
        {
            double highest = double.MinValue;
            int last = Math.Min(end, Math.Min(count, vals.Length));
            for (int i = Math.Max(start, 0); i < last; i++)
            {
                if (!double.IsNaN(vals[i]) && vals[i] > highest)
                {
                    highest = vals[i];
                }
            }

            return highest;
        }

        /// <summary>
        /// The lowest value of vals[start..end), as GetHighest; double.MaxValue when the range
        /// holds no value.
        /// </summary>
        public static double GetLowest(double[] vals, int start, int end, int count)
        {
            double lowest = double.MaxValue;
            int last = Math.Min(end, Math.Min(count, vals.Length));
            for (int i = Math.Max(start, 0); i < last; i++)
            {
                if (!double.IsNaN(vals[i]) && vals[i] < lowest)
                {
                    lowest = vals[i];
                }
            }

            return lowest;
        }

        /// <summary>
        /// (a[i] - b[i]) * factor for every i.
        /// </summary>
        public static double[] CalcDiff(double[] a, double[] b, double factor)
        {
            var diff = new double[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                diff[i] = (a[i] - b[i]) * factor;
            }

            return diff;
        }

        /// <summary>
        /// KDJ(n, m1, m2): RSV = (C - LLV(L, n)) / (HHV(H, n) - LLV(L, n)) * 100,
        /// K = SMA(RSV, m1, 1), D = SMA(K, m2, 1), J = 3K - 2D, where SMA(X, m, 1) =
        /// (X + (m - 1) * previous) / m and the previous K and D of the first bar are 50. The first
        /// value is at bar n - 1.
        /// </summary>
        public static void CalcKdj(int n, int m1, int m2, double[] close, double[] high, double[] low,
            out double[] k, out double[] d, out double[] j)
        {
            k = NaNArray(close.Length);
            d = NaNArray(close.Length);
            j = NaNArray(close.Length);
            double prevK = 50;
            double prevD = 50;
            for (int i = n - 1; i < close.Length; i++)
            {
                double hh = GetHighest(high, i - n + 1, i + 1, close.Length);
                double ll = GetLowest(low, i - n + 1, i + 1, close.Length);
                double rsv = hh == ll ? 50 : (close[i] - ll) / (hh - ll) * 100;
                prevK = (rsv + (m1 - 1) * prevK) / m1;
                prevD = (prevK + (m2 - 1) * prevD) / m2;
                k[i] = prevK;
                d[i] = prevD;
                j[i] = 3 * prevK - 2 * prevD;
            }
        }

        /// <summary>
        /// PSY(n, m): the share of the last n bars that closed above the bar before, in percent,
        /// first at bar n; PSYMA is its m-bar simple average.
        /// </summary>
        public static void CalcPsy(int n, int m, double[] close, out double[] psy, out double[] psyma)
        {
            psy = NaNArray(close.Length);
            psyma = NaNArray(close.Length);
            for (int i = n; i < close.Length; i++)
            {
                int up = 0;
                for (int p = i - n + 1; p <= i; p++)
                {
                    if (close[p] > close[p - 1])
                    {
                        up++;
                    }
                }

                psy[i] = (double)up / n * 100;
            }

            var values = new double[close.Length];
            int begin;
            int count;
            TicTacTec.TA.Library.Core.Sma(n + m - 1, close.Length - 1, psy, m, out begin, out count, values);
            Array.Copy(values, 0, psyma, begin, count);
        }

        /// <summary>
        /// Three RSI lines over n1, n2 and n3 bars, see Rsi.
        /// </summary>
        public static void CalcRsi(int n1, int n2, int n3, double[] close, out double[] rsi1, out double[] rsi2,
            out double[] rsi3)
        {
            rsi1 = Rsi(n1, close);
            rsi2 = Rsi(n2, close);
            rsi3 = Rsi(n3, close);
        }

        /// <summary>
        /// WR(n) and WR(n1): (HHV(H, n) - C) / (HHV(H, n) - LLV(L, n)) * 100, first at bar n - 1.
        /// </summary>
        public static void CalcWr(int n, int n1, double[] close, double[] high, double[] low, out double[] wr1,
            out double[] wr2)
        {
            wr1 = Wr(n, close, high, low);
            wr2 = Wr(n1, close, high, low);
        }

        /// <summary>
        /// RSI(n) = SMA(MAX(C - C[-1], 0), n, 1) / SMA(ABS(C - C[-1]), n, 1) * 100, each SMA seeded
        /// with the plain average of the first n changes, so the first value is at bar n; 0 where
        /// there is no movement, as TA-Lib's Rsi gives it.
        /// </summary>
        private static double[] Rsi(int n, double[] close)
        {
            var rsi = NaNArray(close.Length);
            var values = new double[close.Length];
            int begin;
            int count;
            TicTacTec.TA.Library.Core.Rsi(0, close.Length - 1, close, n, out begin, out count, values);
            Array.Copy(values, 0, rsi, begin, count);
            return rsi;
        }

        private static double[] Wr(int n, double[] close, double[] high, double[] low)
        {
            var wr = NaNArray(close.Length);
            for (int i = n - 1; i < close.Length; i++)
            {
                double hh = GetHighest(high, i - n + 1, i + 1, close.Length);
                double ll = GetLowest(low, i - n + 1, i + 1, close.Length);
                wr[i] = hh == ll ? 50 : (hh - close[i]) / (hh - ll) * 100;
            }

            return wr;
        }

        private static double[] NaNArray(int length)
        {
            var values = new double[length];
            for (int i = 0; i < length; i++)
            {
                values[i] = double.NaN;
            }

            return values;
        }
    }
}
