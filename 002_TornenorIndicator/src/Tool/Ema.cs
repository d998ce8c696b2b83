using Tornenor.Base.API;
using Tornenor.Indicator.Core;

namespace Tornenor.Indicator.Tool
{
    /// <summary>
    /// Exponential moving average of a source series:
    /// EMA = (2 * X + (period - 1) * previous EMA) / (period + 1), starting with the first value
    /// that is a number (leading NaN values stay NaN). Caculate fills one value per source value.
    /// </summary>
    public class Ema : DataSeries
    {
        private readonly ISeries _source;
        private readonly int _period;

        public Ema(ISeries source, int period)
        {
            _source = source;
            _period = period;
        }

        public void Caculate()
        {
            Clear();
            double ema = double.NaN;
            for (int i = 0; i < _source.Count; i++)
            {
                ema = double.IsNaN(ema) ? _source[i] : (2 * _source[i] + (_period - 1) * ema) / (_period + 1);
                Add(ema);
            }
        }
    }
}
