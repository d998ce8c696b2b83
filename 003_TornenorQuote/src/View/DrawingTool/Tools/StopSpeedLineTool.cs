/*
 * Draws three rays fanning out from the start anchor, hit-tests them, and saves the anchors and
 * pen as '+'-separated fields. OnDraw turns the anchors into pixels and aims each ray at a point
 * at the end anchor's x. GetRayEnd then stretches each ray to the side of the engine's clip rect
 * it heads toward. The rays and the anchor pixels are cached and rebuilt on every draw, so
 * IsInTool and the handle checks answer for the last drawn frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 速阻线: three rays from the start anchor, through the end anchor and through the points at
    /// one third and two thirds of the rise between the anchors, at the end anchor's x. The rays
    /// run on to the clip edge.
    /// </summary>
    class StopSpeedLineTool : BaseTool
    {
        /// <summary>
        /// Anchor pixels cached by OnDraw for the handle checks.
        /// </summary>
        private Point _point1;
        private Point _point2;
        /// <summary>
        /// Geometries of the three rays last drawn; OnDraw clears and rebuilds the list.
        /// </summary>
        private readonly List<LineGeometry> _lines;

        public StopSpeedLineTool()
        {
            this.ToolName = "速阻线";
            _lines = new List<LineGeometry>();
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            Rect rect = DrawingToolEngine.GetInstance().GetDrawClipRect();

            _lines.Clear();
            // Ratio 1 passes through the end anchor itself, and 2/3 and 1/3 pass through points
            // that far along the pixel rise. With start y 200 and end y 140, dy is -60 and the
            // through points have y 140, 160 and 180, all at the end anchor's x.
            double dy = _point2.Y - _point1.Y;
            foreach (var ratio in new[] { 1.0, 2.0 / 3, 1.0 / 3 })
            {
                var through = new Point(_point2.X, _point1.Y + dy * ratio);
                // Each ray starts at the start anchor, not at the end anchor.
                var line = new LineGeometry(_point1, GetRayEnd(_point1, through, rect));
                _lines.Add(line);
                dc.DrawGeometry(null, this.ColorPen, line);
            }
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
            // Slope comes from the start point and the through point, in pixels.
            double dx = through.X - start.X;
            double dy = through.Y - start.Y;
            // Under half a pixel of horizontal spread the slope would be huge, so the ray goes
            // straight up when dy is negative and straight down otherwise, including when dy is
            // zero.
            if (Math.Abs(dx) < 0.5)
            {
                return new Point(start.X, dy < 0 ? rect.Top : rect.Bottom);
            }
            // Otherwise the ray ends on the right edge when it heads right and on the left edge
            // when it heads left. Only x is taken from the rect: from (100,200) through (200,140)
            // with the right edge at 500, y = 200 - 60 * 400 / 100 = -40.
            double edge = dx > 0 ? rect.Right : rect.Left;
            return new Point(edge, start.Y + dy * (edge - start.X) / dx);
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
            // True when the point is on any of the three rays.
            return _lines.Any(t => t.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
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
                // Set only on a hit; a miss keeps the previous index.
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            // A hit is anywhere within 5 px of an anchor on each axis, start anchor first. The
            // handles sit at the anchors, not at the ray ends.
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
            // Fields are tool type, host type, code, the two anchors as time and value, then pen
            // colour, thickness and dash array.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            // Field 0 is never read; the type is fixed here.
            this.ToolType = EDrawingToolType.EStopSpeed;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.PenColor = strParams[7];
            this.PenThickness = double.Parse(strParams[8]);
            this.PenDashArray = strParams[9];

            // The pen is rebuilt after all pen fields are parsed.
            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
