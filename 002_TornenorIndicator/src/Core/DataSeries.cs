/*
 * A list of doubles used as the ISeries type for indicator inputs and outputs, adding an array
 * copy of its values and a way to take its most recent values.
 */
using System.Collections.Generic;
using Tornenor.Base.API;

namespace Tornenor.Indicator.Core
{
    public class DataSeries : QList<double>, ISeries
    {
        public DataSeries()
        {
        }

        public DataSeries(IEnumerable<double> data)
        {
            if (data != null)
            {
                foreach (double item in data)
                {
                    base.Add(item);
                }
            }
        }

        public double[] Data
        {
            get { return this.ToArray(); }
        }

        /// <summary>
        /// Returns the last n + 1 values, with n clamped to the range 0 to Count - 1. Example: 10
        /// items and n = 3 give indices 6 to 9. On an empty list n becomes -1, the loop does not
        /// run, and an empty series is returned.
        /// </summary>
        public DataSeries BackSub(int n)
        {
            var series = new DataSeries();

            n = System.Math.Max(0, n);
            n = System.Math.Min(this.Count - 1, n);

            for (int i = this.Count - 1 - n; i <= this.Count - 1; i++)
            {
                series.Add(this[i]);
            }

            return series;
        }
    }
}
