namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 黄金分割线: lines at the golden ratios of the move; 1.618 lies beyond the end.
    /// </summary>
    class GoldCutLineTool : RatioLineTool
    {
        public GoldCutLineTool()
            : base("黄金分割线", EDrawingToolType.EGoldCut, new[] { 0, 0.236, 0.382, 0.5, 0.618, 0.809, 1, 1.618 })
        {
        }
    }
}
