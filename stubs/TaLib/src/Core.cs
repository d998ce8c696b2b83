// Stands in for TA-Lib's .NET library (TicTacTec.TA.Library.Core), which can't be had here: the
// functions the indicators call, with TA-Lib's calling conventions. Each function reads the input
// from startIdx to endIdx (inclusive), raises startIdx to its lookback, writes its results from
// index 0 of the output array, and reports the input index of the first result (outBegIdx) and
// the number of results (outNBElement). A range shorter than the lookback gives Success with no
// results.
using System;

namespace TicTacTec.TA.Library
{
    public class Core
    {
        public enum RetCode
        {
            Success,
        }

        public enum MAType
        {
            Sma,
        }

        /// <summary>
        /// Simple moving average over optInTimePeriod values; lookback optInTimePeriod - 1.
        /// </summary>
        public static RetCode Sma(int startIdx, int endIdx, double[] inReal, int optInTimePeriod,
            out int outBegIdx, out int outNBElement, double[] outReal)
        {
            return MovingSum(startIdx, endIdx, inReal, optInTimePeriod, optInTimePeriod, out outBegIdx,
                out outNBElement, outReal);
        }

        /// <summary>
        /// Sum over optInTimePeriod values; lookback optInTimePeriod - 1.
        /// </summary>
        public static RetCode Sum(int startIdx, int endIdx, double[] inReal, int optInTimePeriod,
            out int outBegIdx, out int outNBElement, double[] outReal)
        {
            return MovingSum(startIdx, endIdx, inReal, optInTimePeriod, 1, out outBegIdx, out outNBElement,
                outReal);
        }

        /// <summary>
        /// Wilder's relative strength index: average gain / (average gain + average loss) * 100,
        /// the averages seeded with the plain mean of optInTimePeriod changes and then smoothed as
        /// (previous * (n - 1) + change) / n; lookback optInTimePeriod.
        /// </summary>
        public static RetCode Rsi(int startIdx, int endIdx, double[] inReal, int optInTimePeriod,
            out int outBegIdx, out int outNBElement, double[] outReal)
        {
            outBegIdx = 0;
            outNBElement = 0;
            int n = optInTimePeriod;
            startIdx = Math.Max(startIdx, n);
            if (startIdx > endIdx)
            {
                return RetCode.Success;
            }

            double gain = 0;
            double loss = 0;
            for (int i = startIdx - n + 1; i <= startIdx; i++)
            {
                gain += Math.Max(inReal[i] - inReal[i - 1], 0);
                loss += Math.Max(inReal[i - 1] - inReal[i], 0);
            }

            gain /= n;
            loss /= n;
            int outIdx = 0;
            outReal[outIdx++] = RsiValue(gain, loss);
            for (int i = startIdx + 1; i <= endIdx; i++)
            {
                gain = (gain * (n - 1) + Math.Max(inReal[i] - inReal[i - 1], 0)) / n;
                loss = (loss * (n - 1) + Math.Max(inReal[i - 1] - inReal[i], 0)) / n;
                outReal[outIdx++] = RsiValue(gain, loss);
            }

            outBegIdx = startIdx;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        /// <summary>
        /// Rate of change ((value / value optInTimePeriod back) - 1) * 100, 0 where the earlier
        /// value is 0; lookback optInTimePeriod.
        /// </summary>
        public static RetCode Roc(int startIdx, int endIdx, double[] inReal, int optInTimePeriod,
            out int outBegIdx, out int outNBElement, double[] outReal)
        {
            outBegIdx = 0;
            outNBElement = 0;
            startIdx = Math.Max(startIdx, optInTimePeriod);
            int outIdx = 0;
            for (int i = startIdx; i <= endIdx; i++)
            {
                double earlier = inReal[i - optInTimePeriod];
                outReal[outIdx++] = earlier == 0 ? 0 : (inReal[i] / earlier - 1) * 100;
            }

            outBegIdx = outIdx > 0 ? startIdx : 0;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        /// <summary>
        /// On-balance volume: starts at the volume of the first bar, then adds the volume of a bar
        /// that closes higher than the one before and subtracts that of a bar that closes lower;
        /// lookback 0.
        /// </summary>
        public static RetCode Obv(int startIdx, int endIdx, double[] inReal, double[] inVolume,
            out int outBegIdx, out int outNBElement, double[] outReal)
        {
            outBegIdx = 0;
            outNBElement = 0;
            if (startIdx > endIdx)
            {
                return RetCode.Success;
            }

            double obv = inVolume[startIdx];
            int outIdx = 0;
            outReal[outIdx++] = obv;
            for (int i = startIdx + 1; i <= endIdx; i++)
            {
                if (inReal[i] > inReal[i - 1])
                {
                    obv += inVolume[i];
                }
                else if (inReal[i] < inReal[i - 1])
                {
                    obv -= inVolume[i];
                }

                outReal[outIdx++] = obv;
            }

            outBegIdx = startIdx;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        /// <summary>
        /// Commodity channel index (TP - MA) / (0.015 * MD) over the typical price
        /// TP = (high + low + close) / 3, MA its optInTimePeriod average and MD the mean absolute
        /// deviation of TP from MA; 0 where MD is 0. Lookback optInTimePeriod - 1.
        /// </summary>
        public static RetCode Cci(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose,
            int optInTimePeriod, out int outBegIdx, out int outNBElement, double[] outReal)
        {
            outBegIdx = 0;
            outNBElement = 0;
            int n = optInTimePeriod;
            startIdx = Math.Max(startIdx, n - 1);
            int outIdx = 0;
            for (int i = startIdx; i <= endIdx; i++)
            {
                double ma = 0;
                for (int p = i - n + 1; p <= i; p++)
                {
                    ma += (inHigh[p] + inLow[p] + inClose[p]) / 3;
                }

                ma /= n;
                double md = 0;
                for (int p = i - n + 1; p <= i; p++)
                {
                    md += Math.Abs((inHigh[p] + inLow[p] + inClose[p]) / 3 - ma);
                }

                md /= n;
                double tp = (inHigh[i] + inLow[i] + inClose[i]) / 3;
                outReal[outIdx++] = md == 0 ? 0 : (tp - ma) / (0.015 * md);
            }

            outBegIdx = outIdx > 0 ? startIdx : 0;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        /// <summary>
        /// Slow stochastic: fast %K = (close - lowest low) / (highest high - lowest low) * 100 over
        /// optInFastK_Period bars, slow %K its optInSlowK_Period average, slow %D the
        /// optInSlowD_Period average of slow %K. Lookback (fastK - 1) + (slowK - 1) + (slowD - 1).
        /// </summary>
        public static RetCode Stoch(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose,
            int optInFastK_Period, int optInSlowK_Period, MAType optInSlowK_MAType, int optInSlowD_Period,
            MAType optInSlowD_MAType, out int outBegIdx, out int outNBElement, double[] outSlowK, double[] outSlowD)
        {
            outBegIdx = 0;
            outNBElement = 0;
            double[] fastK = FastK(endIdx, inHigh, inLow, inClose, optInFastK_Period);
            int first = optInFastK_Period - 1;
            double[] slowK = Average(endIdx, fastK, first, optInSlowK_Period);
            first += optInSlowK_Period - 1;
            double[] slowD = Average(endIdx, slowK, first, optInSlowD_Period);
            first += optInSlowD_Period - 1;

            startIdx = Math.Max(startIdx, first);
            int outIdx = 0;
            for (int i = startIdx; i <= endIdx; i++)
            {
                outSlowK[outIdx] = slowK[i];
                outSlowD[outIdx++] = slowD[i];
            }

            outBegIdx = outIdx > 0 ? startIdx : 0;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        /// <summary>
        /// Fast stochastic: fast %K as in Stoch over optInFastK_Period bars, fast %D its
        /// optInFastD_Period average. Lookback (fastK - 1) + (fastD - 1).
        /// </summary>
        public static RetCode StochF(int startIdx, int endIdx, double[] inHigh, double[] inLow, double[] inClose,
            int optInFastK_Period, int optInFastD_Period, MAType optInFastD_MAType, out int outBegIdx,
            out int outNBElement, double[] outFastK, double[] outFastD)
        {
            outBegIdx = 0;
            outNBElement = 0;
            double[] fastK = FastK(endIdx, inHigh, inLow, inClose, optInFastK_Period);
            int first = optInFastK_Period - 1;
            double[] fastD = Average(endIdx, fastK, first, optInFastD_Period);
            first += optInFastD_Period - 1;

            startIdx = Math.Max(startIdx, first);
            int outIdx = 0;
            for (int i = startIdx; i <= endIdx; i++)
            {
                outFastK[outIdx] = fastK[i];
                outFastD[outIdx++] = fastD[i];
            }

            outBegIdx = outIdx > 0 ? startIdx : 0;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        /// <summary>
        /// Sums of period values divided by divisor (the period for an average, 1 for a sum).
        /// </summary>
        private static RetCode MovingSum(int startIdx, int endIdx, double[] inReal, int period, int divisor,
            out int outBegIdx, out int outNBElement, double[] outReal)
        {
            outBegIdx = 0;
            outNBElement = 0;
            startIdx = Math.Max(startIdx, period - 1);
            int outIdx = 0;
            for (int i = startIdx; i <= endIdx; i++)
            {
                double sum = 0;
                for (int p = i - period + 1; p <= i; p++)
                {
                    sum += inReal[p];
                }

                outReal[outIdx++] = sum / divisor;
            }

            outBegIdx = outIdx > 0 ? startIdx : 0;
            outNBElement = outIdx;
            return RetCode.Success;
        }

        private static double RsiValue(double gain, double loss)
        {
            return gain + loss == 0 ? 0 : gain / (gain + loss) * 100;
        }

        /// <summary>
        /// Fast %K for bars period - 1 .. endIdx; 0 where the highest high equals the lowest low.
        /// </summary>
        private static double[] FastK(int endIdx, double[] inHigh, double[] inLow, double[] inClose, int period)
        {
            var fastK = new double[endIdx + 1];
            for (int i = period - 1; i <= endIdx; i++)
            {
                double hh = double.MinValue;
                double ll = double.MaxValue;
                for (int p = i - period + 1; p <= i; p++)
                {
                    hh = Math.Max(hh, inHigh[p]);
                    ll = Math.Min(ll, inLow[p]);
                }

                fastK[i] = hh == ll ? 0 : (inClose[i] - ll) / (hh - ll) * 100;
            }

            return fastK;
        }

        /// <summary>
        /// period averages of values whose first valid entry is at first, for bars
        /// first + period - 1 .. endIdx.
        /// </summary>
        private static double[] Average(int endIdx, double[] values, int first, int period)
        {
            var average = new double[endIdx + 1];
            for (int i = first + period - 1; i <= endIdx; i++)
            {
                double sum = 0;
                for (int p = i - period + 1; p <= i; p++)
                {
                    sum += values[p];
                }

                average[i] = sum / period;
            }

            return average;
        }
    }
}
