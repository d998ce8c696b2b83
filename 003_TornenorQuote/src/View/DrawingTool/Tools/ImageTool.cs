/*
 * Draws a filled arrow whose tip is the start anchor. One PathFigure, held inside one
 * PathGeometry, is rebuilt in place on each draw. It is filled with the pen's brush and given no
 * outline. The same geometry serves for hit testing, so IsInTool sees the shape drawn last. Save
 * writes the up or down type as field 0, and DeSave reads it back to choose the direction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 箭头: an up or down arrow whose tip sits on the start anchor. Only the start anchor is used
    /// and offered as a handle.
    /// </summary>
    class ImageTool : BaseTool
    {
        private Point _point1;
        private readonly PathGeometry _pg;
        /// <summary>
        /// The figure is closed and filled, so the last point joins back to the tip.
        /// </summary>
        private readonly PathFigure _pf;

        public ImageTool()
        {
            this.ToolName = "箭头";
            _pf = new PathFigure { IsClosed = true, IsFilled = true };
            _pg = new PathGeometry();
            _pg.Figures.Add(_pf);
            // The tool is an up arrow until SetImageType changes it.
            ToolType = EDrawingToolType.EArrowUp;
        }

        /// <summary>
        /// EArrowDown draws a downward arrow; any other type an upward one.
        /// </summary>
        public void SetImageType(EDrawingToolType type)
        {
            ToolType = type;
            // The displayed name follows the chosen type.
            this.ToolName = type == EDrawingToolType.EArrowDown ? "下箭头" : "上箭头";
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            // Only the start anchor is converted; the end anchor plays no part in drawing.
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);

            // The tip is on the anchor; the head is 12 wide and 8 high, the shaft 4 wide and 12
            // long, pointing away from the anchor.
            double dir = ToolType == EDrawingToolType.EArrowDown ? -1 : 1;
            // Example: an up arrow at (100,50) has dir 1. Its head corners are (106,58) and
            // (94,58), and its shaft ends at y 70, so the body hangs below the tip and points up
            // on screen. A down arrow uses dir -1 and mirrors this above the tip.
            double x = _point1.X;
            double y = _point1.Y;
            // Clearing stops segments from earlier draws piling up in the shared figure.
            _pf.Segments.Clear();
            _pf.StartPoint = _point1;
            _pf.Segments.Add(new PolyLineSegment(new[]
                {
                    new Point(x + 6, y + dir * 8),
                    new Point(x + 2, y + dir * 8),
                    new Point(x + 2, y + dir * 20),
                    new Point(x - 2, y + dir * 20),
                    new Point(x - 2, y + dir * 8),
                    new Point(x - 6, y + dir * 8)
                }, true));
            // Fill only, with a null pen, so pen thickness does not change the arrow's size.
            dc.DrawGeometry(this.ColorPen.Brush, null, _pg);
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
            // The hit test covers the filled area from the last draw.
            return _pg.FillContains(pos);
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
                this.ControlPointIndex = index;
            }
        }

        public int GetControlPointIndex(Point pos)
        {
            // The only handle is a 10 px box around the tip, numbered 1.
            if (Math.Abs(pos.X - _point1.X) <= 5 && Math.Abs(pos.Y - _point1.Y) <= 5)
            {
                return 1;
            }
            return -1;
        }

        public override string Save()
        {
            // ToolType goes first so that DeSave can tell the up arrow from the down arrow.
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            // Field 0 tells the up arrow from the down arrow.
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            // Any field 0 other than EArrowDown's name loads as an up arrow.
            this.SetImageType(strParams[0] == EDrawingToolType.EArrowDown.ToString() ? EDrawingToolType.EArrowDown : EDrawingToolType.EArrowUp);
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.PenColor = strParams[7];
            this.PenThickness = double.Parse(strParams[8]);
            this.PenDashArray = strParams[9];

            // The pen is set after the fields are parsed.
            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
