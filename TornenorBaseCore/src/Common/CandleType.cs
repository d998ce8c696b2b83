using Tornenor.Base.API;

namespace Tornenor.Base.Common
{
    /// <summary>
    /// K线周期, 取值同 CAPIInterface.CYCLE.
    /// </summary>
    public class CandleType
    {
        public const int WEEKLY = (int)CAPIInterface.CYCLE.CYCLE_WEEK;
    }
}
