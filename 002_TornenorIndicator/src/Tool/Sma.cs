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
            var values = new double[_source.Count];
            int begin;
            int count;
            TicTacTec.TA.Library.Core.Sma(0, _source.Count - 1, _source.Data, _period, out begin, out count, values);
            for (int i = 0; i < _source.Count; i++)
            {
                Add(count > 0 && i >= begin ? values[i - begin] : double.NaN);
            }
        }
    }
}
