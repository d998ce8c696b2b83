/*
 * Chart drawing tools that keep their anchors as data coordinates (a time and a numeric value) and
 * turn them into screen points on every redraw. BaseTool holds the pen, focus flags and anchor
 * values, and gives do-nothing defaults. ArcTool, CycleLineTool, EllipseTool and FibonacciLineTool
 * override OnDraw to rebuild and draw their shape through the DrawingToolEngine singleton. Each
 * subclass caches the screen points and geometry it last drew, so IsInTool and
 * GetControlPointIndex hit-test against the most recent OnDraw and see nothing useful before the
 * first one. Save writes a '+'-joined string and DeSave splits it back and rebuilds the pen
 * through SetPen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// Base class for every tool. The virtual members return false, null or do nothing, so a
    /// subclass only overrides the hit-testing, drawing and persistence it supports.
    /// </summary>
    public class BaseTool : ContentControl
    {
        public BaseTool()
        {
            // The pen must exist before the SetPen call below, because SetPen changes the Brush,
            // Thickness and DashStyle of this instance rather than creating a new pen.
            this.ColorPen = new Pen();
            this.IsFinishDraw = true;
            this.IsFocused = false;
            this.ToolState = EToolState.ENormal;
            this.ControlPointIndex = 0;
            this.FocusedBlockBrush = DrawingColors.GetBrush("#ffffff");

            // A new tool takes whatever color, thickness and dash pattern the engine holds right
            // now, so changing the engine's pen settings affects only tools created afterwards.
            SetPen(DrawingToolEngine.GetInstance().PenColor, DrawingToolEngine.GetInstance().PenThickness, DrawingToolEngine.GetInstance().PenDashArray);
        }

        /// <summary>
        /// Stores the three style values and applies them to ColorPen. The dash string is a
        /// ':'-separated list of pixel lengths that alternate dash, gap, dash, gap, and an empty
        /// string means a solid line.
        /// </summary>
        public void SetPen(string penColor, double penThickness, string penDashArry)
        {
            this.PenColor = penColor;
            this.PenThickness = penThickness;
            this.PenDashArray = penDashArry;

            this.ColorPen.Brush = DrawingColors.GetBrush(this.PenColor);
            this.ColorPen.Thickness = this.PenThickness;

            if (this.PenDashArray != "")
            {
                // WPF dash lengths are multiples of the pen thickness, so each pixel length is
                // divided by PenThickness. With the pen's default square dash caps, each dash also
                // grows by one thickness in total, which the -1 and +1 below offset.
                string[] strvalues = this.PenDashArray.Split(':');
                List<double> doublevalues = new List<double>();
                for (int i = 0; i < strvalues.Length; i++)
                {
                    double d = double.Parse(strvalues[i]);
                    if (i % 2 == 0)
                    {
                        // Even positions are dashes and odd positions are gaps. For "4:2" at
                        // thickness 2 this gives 4/2-1 = 1 and 2/2+1 = 2. The drawn dash is 1*2
                        // plus 2 from the caps, or 4 px, and the visible gap is 2*2 minus 2, or 2
                        // px, which matches the request.
                        doublevalues.Add(d / this.PenThickness - 1);
                    }
                    else
                    {
                        doublevalues.Add(d / this.PenThickness + 1);
                    }
                }
                this.ColorPen.DashStyle = new DashStyle(doublevalues, 0);
            }
            else
            {
                // Any non-empty string takes the branch above, so only exactly "" reaches this
                // solid style.
                this.ColorPen.DashStyle = DashStyles.Solid;
            }
        }

        public string ToolName { get; set; }

        public EHostType HostType { get; set; }

        public string Code { get; set; }

        public EToolState ToolState { get; set; }

        public EDrawingToolType ToolType { get; set; }

        /// <summary>
        /// Which anchor handle was last hit: 1 for the start point and 2 for the end point. It
        /// starts at 0, and CheckControlPointIndex only overwrites it on a hit.
        /// </summary>
        public int ControlPointIndex { get; set; }

        public Pen ColorPen { get; set; }

        public string PenColor { get; set; }

        public double PenThickness { get; set; }

        public string PenDashArray { get; set; }

        /// <summary>
        /// Fill for the small square handles drawn at the anchors while the tool is focused. It is
        /// white by default.
        /// </summary>
        public Brush FocusedBlockBrush { get; set; }

        /// <summary>
        /// Anchors in chart data space. Every OnDraw converts them through GetPointFromValue, so
        /// the shape follows scrolling and zooming without changing these values.
        /// </summary>
        public long StartPointTime { get; set; }
        public double StartPointNumValue { get; set; }
        public long EndPointTime { get; set; }
        public double EndPointNumValue { get; set; }

        public bool IsFinishDraw { get; set; }

        public bool IsFocused { get; set; }

        public virtual void OnDraw(DrawingContext dc, Canvas canvas)
        {
        }

        public virtual bool IsInTool(Point pos)
        {
            return false;
        }

        public virtual bool IsInToolControlPoint(Point pos)
        {
            return false;
        }

        /// <summary>
        /// Clears focus on every tool in the engine's list, which can include this one, and only
        /// then sets this tool's flag. That order leaves this tool as the only focused one among
        /// the listed tools.
        /// </summary>
        public virtual void SetFocus()
        {
            for (int i = 0; i < DrawingToolEngine.GetInstance().DrawingToolList.Count; i++)
            {
                DrawingToolEngine.GetInstance().DrawingToolList[i].DeFocus();
            }
            this.IsFocused = true;
        }

        public virtual void DeFocus()
        {
            this.IsFocused = false;
        }

        public virtual void DrawFocus(DrawingContext dc)
        {
        }

        public virtual void Clear()
        {
        }

        public virtual void CheckControlPointIndex(Point pos)
        {
        }

        /// <summary>
        /// Returns null here. Only subclasses produce a save string.
        /// </summary>
        public virtual string Save()
        {
            return null;
        }

        public virtual void DeSave(string saveString)
        {
        }
    }

    /// <summary>
    /// Draws half an ellipse from the start point to the start point mirrored across the end
    /// point's X. The end point becomes the top or bottom of the curve.
    /// </summary>
    class ArcTool : BaseTool
    {
        private Point _point1;
        private Point _point2;

        private PathGeometry _pg;
        private PathFigure _pf;

        /// <summary>
        /// A single figure is kept inside a single geometry for the tool's lifetime. OnDraw only
        /// refills its segments.
        /// </summary>
        public ArcTool()
        {
            this.ToolName = "圆弧";
            _pf = new PathFigure();
            _pg = new PathGeometry();
            _pg.Figures.Add(_pf);
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);

            // The figure is emptied and refilled on each draw, so IsInTool always tests the shape
            // drawn last.
            _pf.Segments.Clear();
            _pf.StartPoint = _point1;
            _pf.StartPoint = _point1;
            // The ellipse is centered at (x2, y1) with radii |x2-x1| and |y2-y1|, and it ends at
            // (2*x2-x1, y1). For example, p1 (100,200) and p2 (150,160) give end (200,200), size
            // (50,40) and a clockwise sweep. With y pointing down, that sweep curves up through
            // the peak at (150,160).
            if (_point2.X >= _point1.X)
            {
                if (_point2.Y <= _point1.Y)
                {
                    _pf.Segments.Add(new ArcSegment(new Point(_point2.X + (_point2.X - _point1.X), _point1.Y), new Size(_point2.X - _point1.X, _point1.Y - _point2.Y), 0, false, SweepDirection.Clockwise, true));
                }
                else
                {
                    _pf.Segments.Add(new ArcSegment(new Point(_point2.X + (_point2.X - _point1.X), _point1.Y), new Size(_point2.X - _point1.X, _point2.Y - _point1.Y), 0, false, SweepDirection.Counterclockwise, true));
                }
            }
            else
            {
                // When the end point is left of the start point, the mirrored end lies further
                // left. The sweep directions are swapped here so the curve still bulges toward the
                // end point.
                if (_point2.Y <= _point1.Y)
                {
                    _pf.Segments.Add(new ArcSegment(new Point(_point2.X - (_point1.X - _point2.X), _point1.Y), new Size(_point1.X - _point2.X, _point1.Y - _point2.Y), 0, false, SweepDirection.Counterclockwise, true));
                }
                else
                {
                    _pf.Segments.Add(new ArcSegment(new Point(_point2.X - (_point1.X - _point2.X), _point1.Y), new Size(_point1.X - _point2.X, _point2.Y - _point1.Y), 0, false, SweepDirection.Clockwise, true));
                }
            }
            // The transparent fill is not used for hit-testing, because IsInTool checks only the
            // stroke.
            dc.DrawGeometry(Brushes.Transparent, this.ColorPen, _pg);
            if (this.IsFocused)
            {
                // A handle square of side thickness+4, centered on each anchor, drawn only while
                // the tool is focused.
                Rect rect = new Rect(
                    _point1.X - 2 - this.ColorPen.Thickness / 2,
                    _point1.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
                rect = new Rect(
                    _point2.X - 2 - this.ColorPen.Thickness / 2,
                    _point2.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
            }
        }

        public override bool IsInTool(Point pos)
        {
            // Hits only within 6 px of the drawn stroke. A click in the empty inside of the arc
            // does not select it.
            return _pg.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute);
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            if (GetControlPointIndex(pos) == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// On a miss the previous ControlPointIndex is kept, not reset to 0 or -1.
        /// </summary>
        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        /// <summary>
        /// Uses a 5 px box around each cached screen anchor. The start point is tested first, so
        /// when both anchors overlap the result is 1, and the result is -1 when neither is hit.
        /// </summary>
        public int GetControlPointIndex(Point pos)
        {
            {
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
        }

        public override string Save()
        {
            // The fields are, in order: tool type, host type, code, start time, start value, end
            // time, end value, color, thickness and dash string. DeSave reads them by these
            // positions, so no field may contain '+'.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            // Field 0 is not read back. ToolType is set to the arc type instead, so this method
            // relies on the caller having chosen the correct class.
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            this.ToolType = EDrawingToolType.EArc;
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

    /// <summary>
    /// Draws equally spaced vertical lines that repeat the horizontal distance between the two
    /// anchors across the clip rectangle. It also draws a label giving the bar count between the
    /// anchors.
    /// </summary>
    class CycleLineTool : BaseTool
    {
        private Point _point1;
        private Point _point2;
        private Rect _rect;
        private readonly List<PathGeometry> _pgList;

        public CycleLineTool()
        {
            this.ToolName = "周期线";
            _pgList = new List<PathGeometry>();
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            _rect = DrawingToolEngine.GetInstance().GetDrawClipRect();

            // A positive spacing repeats to the right and a negative spacing repeats to the left.
            double dValue = _point2.X - _point1.X;

            int num = 0;
            if (dValue > 0)
            {
                // Counts the lines from the start point up to the right edge, counting the first
                // line too. With X=0, Width=500, x1=100 and x2=150, the spacing is 50 and the
                // count is (500-100)/50+1 = 9, for lines at 100, 150, and so on up to 500.
                num = (int)((_rect.X + _rect.Width - _point1.X) / dValue + 1);
            }
            else
            {
                // This is the mirror case. With x1=300 and x2=250 the spacing is -50 and the count
                // is 300/50+1 = 7, for lines at 300, 250, and so on down to 0.
                num = (int)((_point1.X - _rect.X) / (-dValue) + 1);
            }

            // The geometry list is rebuilt on every draw so that its size matches the current
            // count, and IsInTool tests exactly these lines.
            _pgList.Clear();
            for (int i = 0; i < num; i++)
            {
                PathGeometry pg = new PathGeometry();
                PathFigure pf = new PathFigure();
                pg.Figures.Add(pf);
                _pgList.Add(pg);
            }

            for (int i = 0; i < num; i++)
            {
                _pgList[i].Figures[0].Segments.Clear();
                _pgList[i].Figures[0].StartPoint = new Point(_point1.X + i * dValue, _rect.Y);
                // Each line runs over the full height of the clip rectangle, whatever the Y values
                // of the anchors.
                _pgList[i].Figures[0].Segments.Add(new LineSegment(new Point(_point1.X + i * dValue, _rect.Y + _rect.Height), true));
                dc.DrawGeometry(Brushes.Transparent, this.ColorPen, _pgList[i]);
            }

            // The label shows the distance in bars, not in pixels, found from the difference of
            // the anchors' bar indices. The absolute value makes the anchor order irrelevant.
            int index = Math.Abs(DrawingToolEngine.GetInstance().GetIndexFromTime(HostType, StartPointTime) - DrawingToolEngine.GetInstance().GetIndexFromTime(HostType, EndPointTime));
            string text = string.Format("{0}{1}", "间距", index.ToString(CultureInfo.InvariantCulture));
            FormattedText formattedText = new FormattedText(
                      text,
                      CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight,
                      new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                      12,
                      ColorPen.Brush);
            // The label sits 1 px right of the first line and 30 px above the bottom of the clip
            // rectangle.
            dc.DrawText(formattedText, new Point(_point1.X + 1, _rect.Y + _rect.Height - 30));
            if (this.IsFocused)
            {
                Rect rect = new Rect(
                    _point1.X - 2 - this.ColorPen.Thickness / 2,
                    _point1.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
                rect = new Rect(
                    _point2.X - 2 - this.ColorPen.Thickness / 2,
                    _point2.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
            }
        }

        public override bool IsInTool(Point pos)
        {
            // A hit on any one of the repeated lines selects the tool.
            return _pgList.Any(t => t.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            if (GetControlPointIndex(pos) == -1)
            {
                return false;
            }
            return true;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            {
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
        }

        public override string Save()
        {
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            // As with the other tools, the stored type name in field 0 is ignored and replaced by
            // the cycle type.
            this.ToolType = EDrawingToolType.ECycle;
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

    /// <summary>
    /// Draws a circle centered on the start point, whose radius is the distance to the end point.
    /// </summary>
    class EllipseTool : BaseTool
    {
        private Point _point1;
        private Point _point2;
        private Rect _rect;

        public EllipseTool()
        {
            this.ToolName = "圆";
            // This placeholder bounding box is used for hit-testing until the first OnDraw
            // replaces it.
            _rect = new Rect(0, 0, 10, 10);
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            double xDistance = Math.Abs(_point1.X - _point2.X);
            double yDistance = Math.Abs(_point1.Y - _point2.Y);
            // The radius is the straight-line distance between the anchors. For example, p1
            // (100,100) and p2 (130,140) give sqrt(30²+40²) = 50.
            double d = Math.Sqrt(xDistance * xDistance + yDistance * yDistance);
            // The square box around the circle is cached here only for IsInTool, because drawing
            // uses the center and radius directly.
            _rect.X = _point1.X - d;
            _rect.Y = _point1.Y - d;
            _rect.Width = d * 2;
            _rect.Height = _rect.Width;
            dc.DrawEllipse(null, this.ColorPen, _point1, d, d);
            if (this.IsFocused)
            {
                Rect rect = new Rect(
                    _point1.X - 2 - this.ColorPen.Thickness / 2,
                    _point1.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
                rect = new Rect(
                    _point2.X - 2 - this.ColorPen.Thickness / 2,
                    _point2.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
            }
        }

        public override bool IsInTool(Point pos)
        {
            EllipseGeometry eg1 = new EllipseGeometry(_rect);
            // Unlike the arc and line tools, a click anywhere inside the circle counts as a hit,
            // as well as a click on its outline within the default stroke tolerance.
            return eg1.FillContains(pos) || eg1.StrokeContains(this.ColorPen, pos);
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            if (GetControlPointIndex(pos) == -1)
            {
                return false;
            }
            return true;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            {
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
        }

        public override string Save()
        {
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            // The type is fixed to the circle type, whatever field 0 holds.
            this.ToolType = EDrawingToolType.ECircle;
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

    /// <summary>
    /// Draws vertical lines at bar offsets along the Fibonacci sequence from StartIndex, each
    /// labelled with its sequence number, until a line falls beyond the data or past the right edge
    /// of the clip rectangle.
    /// </summary>
    class FibonacciLineTool : BaseTool
    {
        private readonly List<PathGeometry> _pgList;

        /// <summary>
        /// This is the bar index where the sequence starts. It is saved and restored but not
        /// computed in this class.
        /// </summary>
        public int StartIndex { get; set; }
        private Point _point1;
        private Rect _rect;

        /// <summary>
        /// These are only working values of the sequence loop in OnDraw, and they are reset at the
        /// start of each draw.
        /// </summary>
        private int _old1;
        private int _old2;
        private int _now;

        public FibonacciLineTool()
        {
            this.ToolName = "斐波拉契线";
            _pgList = new List<PathGeometry>();
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _rect = DrawingToolEngine.GetInstance().GetDrawClipRect();

            _pgList.Clear();
            _old1 = 0;
            _old2 = 1;
            _now = 1;

            // The loop produces 1, 2, 3, 5, 8, 13 and so on, with a single 1 because the first
            // pair is (0, 1). The lines land at StartIndex, +1, +2, +4, +7 and +12.
            while (true)
            {
                PathGeometry pg = new PathGeometry();
                PathFigure pf = new PathFigure();
                pg.Figures.Add(pf);
                // The geometry is added before the exit checks, so the list ends with one empty
                // entry. That entry adds no hit area.
                _pgList.Add(pg);

                _now = _old1 + _old2;
                var point = DrawingToolEngine.GetInstance().GetPosFromIndex(this.HostType, StartIndex - 1 + _now);
                // A null position means the index is outside the host's data, which ends the
                // sequence.
                if (point == null)
                {
                    break;
                }

                var p = point.Value;
                // The loop also stops at the first line past the right edge. The sequence only
                // grows, so every later line would lie further right.
                if (p.X > _rect.X + _rect.Width)
                {
                    break;
                }

                pg.Figures[0].Segments.Clear();
                pg.Figures[0].StartPoint = new Point(p.X, _rect.Y);
                pg.Figures[0].Segments.Add(new LineSegment(new Point(p.X, _rect.Y + _rect.Height), true));
                dc.DrawGeometry(Brushes.Transparent, this.ColorPen, pg);
                FormattedText formattedText = new FormattedText(
                      _now.ToString(CultureInfo.InvariantCulture),
                      CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight,
                      new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                      12,
                      ColorPen.Brush);
                dc.DrawText(formattedText, new Point(p.X + 1, _rect.Y + _rect.Height - 30));

                _old1 = _old2;
                _old2 = _now;
            }

            // Only the start anchor gets a handle. The end point is stored and saved but not used
            // to draw this tool.
            if (this.IsFocused)
            {
                Rect rect = new Rect(
                    _point1.X - 2 - this.ColorPen.Thickness / 2,
                    _point1.Y - 2 - this.ColorPen.Thickness / 2,
                    this.ColorPen.Thickness + 4,
                    this.ColorPen.Thickness + 4);
                dc.DrawRectangle(this.FocusedBlockBrush, null, rect);
            }
        }

        public override bool IsInTool(Point pos)
        {
            return _pgList.Any(t => t.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
        }

        public override bool IsInToolControlPoint(Point pos)
        {
            if (GetControlPointIndex(pos) == -1)
            {
                return false;
            }
            return true;
        }

        public override void CheckControlPointIndex(Point pos)
        {
            int index = GetControlPointIndex(pos);
            if (index != -1)
            {
                this.ControlPointIndex = index;
            }
        }

        /// <summary>
        /// Only one control point exists, so the result is 1 or -1 and never 2.
        /// </summary>
        public int GetControlPointIndex(Point pos)
        {
            {
                if (Math.Abs(pos.X - _point1.X) <= 5 && Math.Abs(pos.Y - _point1.Y) <= 5)
                {
                    return 1;
                }
                return -1;
            }
        }

        public override string Save()
        {
            // StartIndex is added as field 7. This moves color, thickness and dash string to
            // fields 8 to 10, unlike the other tools.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}+{7}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue, StartIndex);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            this.ToolType = EDrawingToolType.EFibonacci;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            // Each read must match the order in Save above. A string from another tool type would
            // put its color at index 7 and make this parse fail.
            this.StartIndex = int.Parse(strParams[7]);
            this.PenColor = strParams[8];
            this.PenThickness = double.Parse(strParams[9]);
            this.PenDashArray = strParams[10];

            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
