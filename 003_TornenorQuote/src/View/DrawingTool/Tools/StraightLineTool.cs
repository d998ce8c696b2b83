/*
 * Draws the line through two anchors across the engine's draw clip rect, hit-tests it, and saves
 * it as '+'-separated fields. OnDraw converts the anchors to pixels, then places the ends of the
 * shared geometry on the rect's left and right edges, or on its top and bottom when the line is
 * vertical. IsInTool and the handle checks use the pixels and geometry from the last draw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 直线: the line through both anchors, drawn across the whole clip rect.
    /// </summary>
    class StraightLineTool : BaseTool
    {
        /// <summary>
        /// Anchor pixels from the last OnDraw; the handles sit here, not at the line's ends.
        /// </summary>
        private Point _point1;
        private Point _point2;
        /// <summary>
        /// A single geometry is reused across draws; its ends lie on the clip rect edges rather
        /// than at the anchors.
        /// </summary>
        private readonly LineGeometry _line;

        public StraightLineTool()
        {
            this.ToolName = "直线";
            _line = new LineGeometry();
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            Rect rect = DrawingToolEngine.GetInstance().GetDrawClipRect();
            double dx = _point2.X - _point1.X;
            // Anchors less than half a pixel apart horizontally are treated as vertical, so no
            // near-infinite slope is computed and the line runs from the rect's top to its bottom.
            if (Math.Abs(dx) < 0.5)
            {
                _line.StartPoint = new Point(_point1.X, rect.Top);
                _line.EndPoint = new Point(_point1.X, rect.Bottom);
            }
            else
            {
                // The line is extended to the left and right edges along the slope of the anchors.
                double k = (_point2.Y - _point1.Y) / dx;
                // Example: anchors (100,200) and (300,100) with the rect from x 0 to 600 give k =
                // -0.5, so the ends are (0,250) and (600,-50). The end y values are not limited to
                // the rect.
                _line.StartPoint = new Point(rect.Left, _point1.Y + k * (rect.Left - _point1.X));
                _line.EndPoint = new Point(rect.Right, _point1.Y + k * (rect.Right - _point1.X));
            }
            // No brush is used; only the stroke is painted.
            dc.DrawGeometry(null, this.ColorPen, _line);
            // The focus handles mark the two anchors, which may lie anywhere along the drawn line.
            if (this.IsFocused)
            {
                DrawFocusBlock(dc, _point1);
                DrawFocusBlock(dc, _point2);
            }
        }

        private void DrawFocusBlock(DrawingContext dc, Point point)
        {
            Rect rect = new Rect(
                point.X - 2 - this.ColorPen.Thickness / 2,
                point.Y - 2 - this.ColorPen.Thickness / 2,
                this.ColorPen.Thickness + 4,
                this.ColorPen.Thickness + 4);
            dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
        }

        public override bool IsInTool(Point pos)
        {
            // A hit anywhere along the extended line counts, not only between the anchors.
            return _line.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute);
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            return GetControlPointIndex(pos) != -1;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            if (index != -1)
            {
                // A miss leaves the previous ControlPointIndex unchanged.
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            // A hit is anywhere within 5 px of an anchor on each axis. The start anchor is tested
            // first, so overlapping anchors give 1.
            if (Math.Abs(pos.X - _point1.X) <= 5 && Math.Abs(pos.Y - _point1.Y) <= 5)
            {
                return 1;
            }
            if (Math.Abs(pos.X - _point2.X) <= 5 && Math.Abs(pos.Y - _point2.Y) <= 5)
            {
                return 2;
            }
            return -1;
        }

        public override string Save()
        {
            // Fields are tool type, host type, code, start time, start value, end time, end value,
            // then pen colour, thickness and dash array.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            // Field 0 is not read; the type is fixed here.
            this.ToolType = EDrawingToolType.EStraightLine;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.PenColor = strParams[7];
            this.PenThickness = double.Parse(strParams[8]);
            this.PenDashArray = strParams[9];

            // The pen is rebuilt last, from the three parsed pen fields.
            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
