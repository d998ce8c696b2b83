using Tornenor.Base.API;
using Tornenor.Indicator.Core;

namespace Tornenor.Indicator.Tool
{
    /// <summary>
    /// Simple moving average of a source series: value i is the mean of source values
    /// i - period + 1 .. i, NaN for the first period - 1 values. Caculate fills one value per
    /// source value.
    /// </summary>
    public class Sma : DataSeries
    {
        private readonly ISeries _source;
        private readonly int _period;

        public Sma(ISeries source, int period)
        {
            _source = source;
            _period = period;
        }

        public void Caculate()
        {
            Clear();
            for (int i = 0; i < _source.Count; i++)
            {
                if (i < _period - 1)
                {
                    Add(double.NaN);
                    continue;
                }

                double sum = 0;
                for (int p = i - _period + 1; p <= i; p++)
                {
                    sum += _source[p];
                }

                Add(sum / _period);
            }
        }
    }
}
