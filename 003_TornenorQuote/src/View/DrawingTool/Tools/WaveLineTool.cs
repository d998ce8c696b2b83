/*
 * Draws a five-segment zigzag between two anchors that are stored as time and value, and places a
 * number label at the end of each segment. OnDraw turns the anchors into screen points through
 * DrawingToolEngine and fills in `_point1`, `_point2` and the path in `_pg` again. IsInTool,
 * GetControlPointIndex and CheckControlPointIndex test against those cached values, so they match
 * only what the latest OnDraw drew. Save writes the tool as '+'-joined fields, and DeSave reads
 * them back by position and rebuilds the pen.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 波浪线: a five-wave impulse drawn from the start anchor to the end anchor, three waves
    /// with the move and two against it, each wave end labelled 1 to 5.
    /// </summary>
    class WaveLineTool : BaseTool
    {
        /// <summary>
        /// Screen positions of the start and end anchors as of the last OnDraw; both hit tests read
        /// these rather than recomputing.
        /// </summary>
        private Point _point1;
        private Point _point2;
        /// <summary>
        /// A single geometry and figure are reused on every draw; only the figure's segments are
        /// rebuilt.
        /// </summary>
        private readonly PathGeometry _pg;
        private readonly PathFigure _pf;

        /// <summary>
        /// Wave ends as fractions of the box between the anchors: (time, value) from 0 to 1.
        /// </summary>
        private static readonly double[,] Waves = { { 0.2, 0.382 }, { 0.3, 0.236 }, { 0.6, 0.854 }, { 0.7, 0.618 }, { 1, 1 } };

        public WaveLineTool()
        {
            this.ToolName = "波浪线";
            _pf = new PathFigure();
            _pg = new PathGeometry();
            _pg.Figures.Add(_pf);
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            // The anchors are converted on every draw, so the zigzag is always laid out from the
            // stored time and value.
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            // Without this clear, each draw would append five more segments to the same figure.
            _pf.Segments.Clear();
            _pf.StartPoint = _point1;
            for (int i = 0; i < Waves.GetLength(0); i++)
            {
                // With anchors (0,100) and (100,0), the first end is (0+100*0.2, 100-100*0.382) =
                // (20, 61.8), and the fifth end lands on the end anchor.
                var point = new Point(_point1.X + (_point2.X - _point1.X) * Waves[i, 0], _point1.Y + (_point2.Y - _point1.Y) * Waves[i, 1]);
                _pf.Segments.Add(new LineSegment(point, true));
                FormattedText formattedText = new FormattedText(
                      (i + 1).ToString(CultureInfo.InvariantCulture),
                      CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight,
                      new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                      12,
                      ColorPen.Brush);
                // Odd waves run with the move, so their label goes beyond the turning point.
                bool up = (_point2.Y < _point1.Y) == (i % 2 == 0);
                // An offset of -16 places the 12-point label above the turning point and +2 places
                // it below; the -3 shifts a one-digit label back toward the point's X.
                dc.DrawText(formattedText, new Point(point.X - 3, up ? point.Y - 16 : point.Y + 2));
            }
            // A null brush gives a stroke only, with no fill.
            dc.DrawGeometry(null, this.ColorPen, _pg);
            if (this.IsFocused)
            {
                DrawFocusBlock(dc, _point1);
                DrawFocusBlock(dc, _point2);
            }
        }

        private void DrawFocusBlock(DrawingContext dc, Point point)
        {
            // The square's side is the pen thickness plus 4, centred on the anchor; a 2 px pen
            // gives a 6x6 square starting 3 px left of and above the point.
            Rect rect = new Rect(
                point.X - 2 - this.ColorPen.Thickness / 2,
                point.Y - 2 - this.ColorPen.Thickness / 2,
                this.ColorPen.Thickness + 4,
                this.ColorPen.Thickness + 4);
            dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
        }

        public override bool IsInTool(Point pos)
        {
            // A hit counts if the point is within 6 px (absolute) of the stroke.
            return _pg.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute);
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            return GetControlPointIndex(pos) != -1;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            // On a miss the previous ControlPointIndex is kept.
            int index = GetControlPointIndex(pos);
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            // Control points are numbered 1 and 2, not 0 and 1. When both anchors lie within 5 px
            // of the position, the start anchor wins.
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
            // Field order is ToolType, HostType, Code, start time, start value, end time, end
            // value, then the pen fields; DeSave reads indexes 1 to 9 in this order.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            // Index 0 (ToolType) is not parsed; the type is set to EWave instead. A string with
            // fewer than ten fields makes the array indexing throw.
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            this.ToolType = EDrawingToolType.EWave;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.PenColor = strParams[7];
            this.PenThickness = double.Parse(strParams[8]);
            this.PenDashArray = strParams[9];

            // Rebuilds ColorPen from the parsed settings so that drawing and hit testing use them.
            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
