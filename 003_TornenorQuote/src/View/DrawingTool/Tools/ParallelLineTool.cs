using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 平行线: the segment between the two anchors and a second segment over the same bars,
    /// shifted so that it passes through a third point placed after the first release.
    /// </summary>
    class ParallelLineTool : BaseTool
    {
        private Point _point1;
        private Point _point2;
        private Point _point3;
        private readonly LineGeometry _line1;
        private readonly LineGeometry _line2;

        /// <summary>
        /// The third point, set once the first segment is finished.
        /// </summary>
        private bool _hasThirdPoint;
        private long _thirdPointTime;
        private double _thirdPointNumValue;

        /// <summary>
        /// Third point as it was when the current move began; moves are applied from it as a total
        /// offset, like the engine does for the two anchors.
        /// </summary>
        private bool _isMoving;
        private long _moveStartTime;
        private double _moveStartNumValue;

        public ParallelLineTool()
        {
            this.ToolName = "平行线";
            _line1 = new LineGeometry();
            _line2 = new LineGeometry();
        }

        /// <summary>
        /// Places the third point, through which the parallel segment runs.
        /// </summary>
        public void DealContinueMove(long time, double numValue)
        {
            _thirdPointTime = time;
            _thirdPointNumValue = numValue;
            _hasThirdPoint = true;
        }

        /// <summary>
        /// Shifts the third point by the pointer's total offset since the move began; the last call
        /// of a move comes with isFinishDraw set.
        /// </summary>
        public void DealMoveTool(bool isFinishDraw, double dx, double dy)
        {
            if (!_hasThirdPoint)
            {
                return;
            }
            var engine = DrawingToolEngine.GetInstance();
            if (!_isMoving)
            {
                _moveStartTime = _thirdPointTime;
                _moveStartNumValue = _thirdPointNumValue;
                _isMoving = true;
            }
            var start = engine.GetPointFromValue(this.HostType, _moveStartTime, _moveStartNumValue);
            var moved = new Point(start.X + dx, start.Y + dy);
            if (moved.X >= 0)
            {
                _thirdPointTime = engine.GetTimeFromPoint(this.HostType, moved);
                _thirdPointNumValue = engine.GetNumValueFromPoint(this.HostType, moved);
            }
            if (isFinishDraw)
            {
                _isMoving = false;
            }
        }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            var engine = DrawingToolEngine.GetInstance();
            _point1 = engine.GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            _point2 = engine.GetPointFromValue(this.HostType, this.EndPointTime, this.EndPointNumValue);
            _line1.StartPoint = _point1;
            _line1.EndPoint = _point2;
            dc.DrawGeometry(null, this.ColorPen, _line1);

            if (_hasThirdPoint)
            {
                _point3 = engine.GetPointFromValue(this.HostType, _thirdPointTime, _thirdPointNumValue);
                // The offset is vertical: the distance of the third point from the first line at
                // its own x. A vertical first line is shifted sideways instead.
                double dx = _point2.X - _point1.X;
                Vector offset;
                if (Math.Abs(dx) < 0.5)
                {
                    offset = new Vector(_point3.X - _point1.X, 0);
                }
                else
                {
                    double yOnLine = _point1.Y + (_point2.Y - _point1.Y) * (_point3.X - _point1.X) / dx;
                    offset = new Vector(0, _point3.Y - yOnLine);
                }
                _line2.StartPoint = _point1 + offset;
                _line2.EndPoint = _point2 + offset;
                dc.DrawGeometry(null, this.ColorPen, _line2);
            }

            if (this.IsFocused)
            {
                DrawFocusBlock(dc, _point1);
                DrawFocusBlock(dc, _point2);
                if (_hasThirdPoint)
                {
                    DrawFocusBlock(dc, _point3);
                }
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
            return _line1.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute)
                   || (_hasThirdPoint && _line2.StrokeContains(this.ColorPen, pos, 6, ToleranceType.Absolute));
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

        /// <summary>
        /// 1 and 2 are the anchors, 3 the third point.
        /// </summary>
        public int GetControlPointIndex(Point pos)
        {
            if (Math.Abs(pos.X - _point1.X) <= 5 && Math.Abs(pos.Y - _point1.Y) <= 5)
            {
                return 1;
            }
            if (Math.Abs(pos.X - _point2.X) <= 5 && Math.Abs(pos.Y - _point2.Y) <= 5)
            {
                return 2;
            }
            if (_hasThirdPoint && Math.Abs(pos.X - _point3.X) <= 5 && Math.Abs(pos.Y - _point3.Y) <= 5)
            {
                return 3;
            }
            return -1;
        }

        /// <summary>
        /// The third point's time and value go into fields 7 and 8, before the pen fields.
        /// </summary>
        public override string Save()
        {
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}+{7}+{8}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue, _thirdPointTime, _thirdPointNumValue);
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            this.ToolType = EDrawingToolType.EParallelLine;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            DealContinueMove(long.Parse(strParams[7]), double.Parse(strParams[8]));
            this.PenColor = strParams[9];
            this.PenThickness = double.Parse(strParams[10]);
            this.PenDashArray = strParams[11];

            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
