using System.Windows.Media;

namespace CalleRel.Controls.PieChart
{
    /// <summary>
    /// Selector for determining fill color per data point. Custom defined when binding to a ViewModel.
    /// </summary>
    public interface IColorSelector
    {
        /// <remarks>
        /// val is of type PieChartDataPoint
        /// </remarks>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        Brush SelectBrush(object item, int index);
    }
}
