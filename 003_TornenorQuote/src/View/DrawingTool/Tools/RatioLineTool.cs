/*
 * Draws horizontal lines at fixed fractions of the move between two anchors, labels each one with
 * its percentage and value, and keeps the lines for hit-testing. A subclass supplies the name, the
 * tool type and the ratios through the constructor. OnDraw rebuilds the line list on every call
 * from the anchors' pixel positions and the engine's clip rect, so IsInTool and the handle checks
 * answer for the last drawn frame. Before any draw the list is empty and IsInTool returns false.
 * Save and DeSave use ten '+'-separated fields, with the pen fields last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tornenor.Base.Util;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// Horizontal lines across the clip rect at the given ratios of the move from the start
    /// anchor's value to the end anchor's value (0 the start, 1 the end), each labelled with its
    /// percentage and value. The golden-section and percentage lines differ only in their ratios.
    /// </summary>
    abstract class RatioLineTool : BaseTool
    {
        /// <summary>
        /// Anchor pixels from the last OnDraw, which GetControlPointIndex reads.
        /// </summary>
        private Point _point1;
        private Point _point2;
        /// <summary>
        /// Geometries of the last drawn lines, one per ratio; OnDraw clears and refills the list.
        /// </summary>
        private readonly List<LineGeometry> _lines;

        /// <summary>
        /// Fractions of the move: 0 lands on the start anchor's level and 1 on the end anchor's.
        /// The array reference passed in is kept as it is.
        /// </summary>
        private readonly double[] _ratios;
        /// <summary>
        /// DeSave sets ToolType from this, because field 0 of the saved string is never read.
        /// </summary>
        private readonly EDrawingToolType _toolType;

        protected RatioLineTool(string toolName, EDrawingToolType toolType, double[] ratios)
        {
            this.ToolName = toolName;
            _toolType = toolType;
            _ratios = ratios;
            _lines = new List<LineGeometry>();
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            var engine = DrawingToolEngine.GetInstance();
            _point1 = engine.GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = engine.GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            Rect rect = engine.GetDrawClipRect();

            // Clearing first keeps lines from earlier frames out of the hit test.
            _lines.Clear();
            foreach (var ratio in _ratios)
            {
                // Value and y are both interpolated between the anchors. From 10 to 20 with ratio
                // 0.25 the value is 12.5, and y lies a quarter of the way from the start anchor's
                // y to the end anchor's.
                double value = StartPointNumValue + (EndPointNumValue - StartPointNumValue) * ratio;
                double y = _point1.Y + (_point2.Y - _point1.Y) * ratio;
                // Each line spans the clip rect from its left edge to its right edge, whatever the
                // anchors' x.
                var line = new LineGeometry(new Point(rect.Left, y), new Point(rect.Right, y));
                _lines.Add(line);
                dc.DrawGeometry(null, this.ColorPen, line);
                // The percentage is formatted in the invariant culture with one decimal, so 1/3
                // shows as "33.3%", followed by the value formatted as a price.
                FormattedText formattedText = new FormattedText(
                      string.Format("{0}% {1}", (ratio * 100).ToString("0.0", CultureInfo.InvariantCulture), CommonUtil.FormatPrice(value)),
                      CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight,
                      new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                      12,
                      ColorPen.Brush);
                // The label sits 2 px right of the leftmost anchor and 14 px above its line.
                dc.DrawText(formattedText, new Point(Math.Min(_point1.X, _point2.X) + 2, y - 14));
            }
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
            // True when the point is on any of the drawn lines; the anchors' handles are checked
            // separately.
            return _lines.Any(t => t.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            return GetControlPointIndex(pos) != -1;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            // A miss keeps the previous ControlPointIndex.
            if (index != -1)
            {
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
            this.ToolType = _toolType;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.PenColor = strParams[7];
            this.PenThickness = double.Parse(strParams[8]);
            this.PenDashArray = strParams[9];

            // The pen is rebuilt once all the pen fields are parsed.
            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
