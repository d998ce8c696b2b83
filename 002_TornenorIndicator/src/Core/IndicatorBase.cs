/*
 * Shared base for these indicators; it only forwards a source series or a bar collection to
 * AbstractIndicator.
 */
using Tornenor.Base.API;

namespace Tornenor.Indicator.Core
{
    public abstract class IndicatorBase : AbstractIndicator
    {
        protected IndicatorBase(ISeries series) : base(series)
        {
        }

        protected IndicatorBase(IBarCollection barCollection) : base(barCollection)
        {
        }
    }
}
