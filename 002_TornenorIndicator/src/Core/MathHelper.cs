/*
 * Computes the population standard deviation of a series window around a mean the caller supplies;
 * an invalid range gives 0.
 */
using System;
using Tornenor.Base.API;

namespace Tornenor.Indicator.Core
{
    public static class MathHelper
    {

            public static double Standard(ISeries series, int start, int len, double avg)
            {
                if (len <= 1 || start < 0 || series.Count < start + len)
                {
                    return 0;
                }

                double ret = 0;
                int end = start + len;
                for (int i = start; i < end; i++)
                {
                    double close = series[i];
                    ret = ret + (close - avg) * (close - avg);
                }
                // Divides by len, not len - 1: values 1 and 3 with avg 2 give sqrt(2 / 2) = 1.
                ret = ret / len;
                return Math.Sqrt(ret);

            }
    }
}
