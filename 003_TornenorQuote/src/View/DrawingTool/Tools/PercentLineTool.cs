namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 百分比线: lines at 0, 1/4, 1/3, 1/2, 2/3, 3/4 and all of the move.
    /// </summary>
    class PercentLineTool : RatioLineTool
    {
        public PercentLineTool()
            : base("百分比线", EDrawingToolType.EPercent, new[] { 0, 1.0 / 4, 1.0 / 3, 1.0 / 2, 2.0 / 3, 3.0 / 4, 1 })
        {
        }
    }
}
