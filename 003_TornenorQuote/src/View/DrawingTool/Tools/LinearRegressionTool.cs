/*
 * Fits and draws a least-squares line over the pixel points the engine returns for the anchors'
 * time range. It can add two parallels through the span's high and low, and it answers hit tests
 * and save/load. Each OnDraw rebuilds the fit and the geometry from scratch. IsInTool and the
 * control-point checks read only what the last OnDraw left in _lines, _point1 and _point2, so hit
 * tests before the first draw find nothing. The high and low come from outside through SetHighLow.
 * Init zeroes them, which turns the parallels off until new ones arrive.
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
    /// 线性回归: the least-squares line through the closes of the bars from the start anchor to
    /// the end anchor. ELinearA draws the line only; ELinearB (回归带) adds two parallels through
    /// the highest high and the lowest low of the span; ELinearC (回归通道) draws the same three
    /// lines carried on to the right edge of the clip rect.
    /// </summary>
    class LinearRegressionTool : BaseTool
    {
        private Point _point1;
        private Point _point2;
        /// <summary>
        /// Geometry of the last draw, one entry per line drawn: one for ELinearA, three when the
        /// parallels are shown. Hit testing walks this list.
        /// </summary>
        private readonly List<LineGeometry> _lines;

        /// <summary>
        /// A time of 0 means no extreme is known; OnDraw draws the parallels only when both times
        /// are nonzero.
        /// </summary>
        private long _highTime;
        private double _highPrice;
        private long _lowTime;
        private double _lowPrice;

        public LinearRegressionTool()
        {
            this.ToolName = "线性回归";
            _lines = new List<LineGeometry>();
            ToolType = EDrawingToolType.ELinearA;
        }

        public void SetToolType(EDrawingToolType type)
        {
            ToolType = type;
            if (type == EDrawingToolType.ELinearB)
            {
                this.ToolName = "线性回归带";
            }
            else if (type == EDrawingToolType.ELinearC)
            {
                this.ToolName = "回归通道";
            }
            else
            {
                this.ToolName = "线性回归";
            }
        }

        /// <summary>
        /// Forgets the span's high and low; SetHighLow gives the ones of the new span.
        /// </summary>
        public void Init()
        {
            _highTime = 0;
            _highPrice = 0;
            _lowTime = 0;
            _lowPrice = 0;
        }

        public void SetHighLow(long highTime, double highPrice, long lowTime, double lowPrice)
        {
            _highTime = highTime;
            _highPrice = highPrice;
            _lowTime = lowTime;
            _lowPrice = lowPrice;
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            var engine = DrawingToolEngine.GetInstance();
            // Cleared before the early return, so an empty range also leaves nothing to hit.
            _lines.Clear();
            var points = engine.GetPointArryFromRange(this, StartPointTime, EndPointTime);
            if (points == null || points.Count == 0)
            {
                return;
            }

            // y = a + b * x over the close points, in pixels; one point gives a flat line.
            double n = points.Count;
            double sumX = points.Sum(p => p.X);
            double sumY = points.Sum(p => p.Y);
            double sumXx = points.Sum(p => p.X * p.X);
            double sumXy = points.Sum(p => p.X * p.Y);
            // Worked example: points (0,10), (10,20), (20,30) give n=3, sumX=30, sumY=60,
            // sumXx=500, sumXy=800, denominator 600, b=1 and a=10. A denominator near zero (one
            // point, or all points at one x) falls back to b=0, so a becomes the mean y.
            double denominator = n * sumXx - sumX * sumX;
            double b = Math.Abs(denominator) < 1e-9 ? 0 : (n * sumXy - sumX * sumY) / denominator;
            double a = (sumY - b * sumX) / n;

            double left = points[0].X;
            // For ELinearC the right end, and so the second handle, sits at the clip rect's right
            // edge rather than on the last bar.
            double right = ToolType == EDrawingToolType.ELinearC ? engine.GetDrawClipRect().Right : points[points.Count - 1].X;
            _point1 = new Point(left, a + b * left);
            _point2 = new Point(right, a + b * right);
            AddLine(dc, a, b, left, right);

            if ((ToolType == EDrawingToolType.ELinearB || ToolType == EDrawingToolType.ELinearC) && _highTime != 0 && _lowTime != 0)
            {
                // Each parallel keeps the slope and passes through its extreme point.
                var high = engine.GetPointFromValue(this.HostType, _highTime, _highPrice);
                var low = engine.GetPointFromValue(this.HostType, _lowTime, _lowPrice);
                // The intercept is chosen so that the line with slope b passes through the
                // extreme's pixel point: a' = y - b * x.
                AddLine(dc, high.Y - b * high.X, b, left, right);
                AddLine(dc, low.Y - b * low.X, b, left, right);
            }

            if (this.IsFocused)
            {
                DrawFocusBlock(dc, _point1);
                DrawFocusBlock(dc, _point2);
            }
        }

        private void AddLine(DrawingContext dc, double a, double b, double left, double right)
        {
            var line = new LineGeometry(new Point(left, a + b * left), new Point(right, a + b * right));
            _lines.Add(line);
            dc.DrawGeometry(null, this.ColorPen, line);
        }

        private void DrawFocusBlock(DrawingContext dc, Point point)
        {
            // A square of side thickness + 4 centred on the point; a thickness of 2 gives a
            // 6-pixel square from x - 3 to x + 3.
            Rect rect = new Rect(
                point.X - 2 - this.ColorPen.Thickness / 2,
                point.Y - 2 - this.ColorPen.Thickness / 2,
                this.ColorPen.Thickness + 4,
                this.ColorPen.Thickness + 4);
            dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
        }

        public override bool IsInTool(Point pos)
        {
            // Hits any drawn line, parallels included, within 6 pixels of its stroke.
            return _lines.Any(t => t.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            return GetControlPointIndex(pos) != -1;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            // A miss leaves the previous ControlPointIndex unchanged.
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        /// <summary>
        /// The handles are the ends of the regression line.
        /// </summary>
        public int GetControlPointIndex(Point pos)
        {
            if (_lines.Count == 0)
            {
                return -1;
            }
            // The start handle is tested first, so when both ends lie within 5 pixels of pos,
            // index 1 wins.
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

        /// <summary>
        /// The span's high and low go into fields 7 to 10, before the pen fields.
        /// </summary>
        public override string Save()
        {
            // Fields are joined by '+': 0 is the type, 1 the host, 2 the code, and 3 to 6 the two
            // anchors.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}+{3}", _highTime, _highPrice, _lowTime, _lowPrice);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            // Field 0 tells the three kinds apart.
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            EDrawingToolType type;
            // Goes through SetToolType so that ToolName matches the kind; an unreadable type
            // becomes ELinearA.
            this.SetToolType(Enum.TryParse(strParams[0], out type) ? type : EDrawingToolType.ELinearA);
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.SetHighLow(long.Parse(strParams[7]), double.Parse(strParams[8]), long.Parse(strParams[9]), double.Parse(strParams[10]));
            this.PenColor = strParams[11];
            this.PenThickness = double.Parse(strParams[12]);
            this.PenDashArray = strParams[13];

            // Passes the pen fields just read to SetPen so that the drawing pen reflects them.
            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
