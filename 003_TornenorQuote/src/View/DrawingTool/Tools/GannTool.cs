/*
 * Draws a Gann fan of nine rays from two anchors stored as time and value. OnDraw converts the
 * anchors to screen points on every draw, rebuilds the rays, and keeps them in _lines. IsInTool
 * and GetControlPointIndex then hit-test against what was drawn last. Save and DeSave round-trip
 * the anchors and pen as ten '+'-separated fields read by position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 江恩角度线: a fan of rays from the start anchor. The ray through the end anchor is 1x1; the
    /// others keep its time step and take 1/8 to 8 times its price step, each labelled with its
    /// ratio. The rays run on to the clip edge.
    /// </summary>
    class GannTool : BaseTool
    {
        private Point _point1;
        private Point _point2;
        private readonly List<LineGeometry> _lines;

        /// <summary>
        /// Ratios and Labels are parallel arrays: index i pairs a price-step multiplier with its
        /// label, and index 4 (ratio 1) is the ray through the end anchor.
        /// </summary>
        private static readonly double[] Ratios = { 1.0 / 8, 1.0 / 4, 1.0 / 3, 1.0 / 2, 1, 2, 3, 4, 8 };
        private static readonly string[] Labels = { "1x8", "1x4", "1x3", "1x2", "1x1", "2x1", "3x1", "4x1", "8x1" };

        public GannTool()
        {
            this.ToolName = "江恩角度线";
            _lines = new List<LineGeometry>();
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            // The anchors are converted again on each draw, so the fan follows any change in how
            // the engine maps time and value to pixels.
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            Rect rect = DrawingToolEngine.GetInstance().GetDrawClipRect();

            // Clearing keeps hit testing to the nine rays of this draw only.
            _lines.Clear();
            // All rays pass through the end anchor's x; only the y step is scaled.
            double dy = _point2.Y - _point1.Y;
            for (int i = 0; i < Ratios.Length; i++)
            {
                // Example: start (100,200) and end (150,160) give dy = -40; ratio 2 gives the
                // through point (150,120), and ratio 1/2 gives (150,180).
                var through = new Point(_point2.X, _point1.Y + dy * Ratios[i]);
                var end = GetRayEnd(_point1, through, rect);
                var line = new LineGeometry(_point1, end);
                _lines.Add(line);
                dc.DrawGeometry(null, this.ColorPen, line);
                FormattedText formattedText = new FormattedText(
                      Labels[i],
                      CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight,
                      new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                      12,
                      ColorPen.Brush);
                // The label sits on the ray where it crosses the end anchor's x.
                dc.DrawText(formattedText, new Point(through.X + 2, through.Y - 14));
            }
            // Handles are drawn only while the tool has focus.
            if (this.IsFocused)
            {
                DrawFocusBlock(dc, _point1);
                DrawFocusBlock(dc, _point2);
            }
        }

        /// <summary>
        /// Where the ray from start through the given point leaves the rect; a vertical ray ends
        /// at the top or bottom edge.
        /// </summary>
        private static Point GetRayEnd(Point start, Point through, Rect rect)
        {
            double dx = through.X - start.X;
            double dy = through.Y - start.Y;
            // When dx is under half a pixel, the ray is treated as vertical, which avoids dividing
            // by a near-zero dx. Since every ray shares the end anchor's x, all nine rays then go
            // straight up, or down when dy is zero or positive.
            if (Math.Abs(dx) < 0.5)
            {
                return new Point(start.X, dy < 0 ? rect.Top : rect.Bottom);
            }
            // Example: start (100,200), through (150,190) and rect right edge 400 give dx 50 and
            // dy -10, so y = 200 - 10 * 300 / 50 = 140 and the end is (400,140).
            double edge = dx > 0 ? rect.Right : rect.Left;
            return new Point(edge, start.Y + dy * (edge - start.X) / dx);
        }

        private void DrawFocusBlock(DrawingContext dc, Point point)
        {
            // A square of pen thickness plus 4 px, centred on the point.
            Rect rect = new Rect(
                point.X - 2 - this.ColorPen.Thickness / 2,
                point.Y - 2 - this.ColorPen.Thickness / 2,
                this.ColorPen.Thickness + 4,
                this.ColorPen.Thickness + 4);
            dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
        }

        public override bool IsInTool(Point pos)
        {
            // A hit is within 6 px of any ray; before the first draw _lines is empty, so nothing
            // is hit.
            return _lines.Any(t => t.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            return GetControlPointIndex(pos) != -1;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            // A miss leaves ControlPointIndex as it was.
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            // The start anchor is checked first, so when both anchors lie within 5 px of the
            // pointer, 1 wins.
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
            // The field order here must match the indices that DeSave reads. Both methods format
            // and parse with the current culture.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            // Field 0 is not read; the type is set to EGann here.
            this.ToolType = EDrawingToolType.EGann;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.PenColor = strParams[7];
            this.PenThickness = double.Parse(strParams[8]);
            this.PenDashArray = strParams[9];

            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
