/*
 * Draws a crosshair over the trend chart that follows the mouse. Each mouse move stores the
 * pointer position and invalidates the control, and the render pass then draws a horizontal and a
 * vertical line through that point. The lines stop above a 16-pixel strip kept for times at the
 * bottom, leave a small gap around the pointer, and are skipped while the left button is held.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Controls;

using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.Trend
{
    /// <summary>
    /// 走势图十字光标
    /// </summary>
    class TrendCrossLine : UserControl
    {
        /// <summary>
        /// Trend部分高度
        /// </summary>
        private const double TrendPart = 6;

        /// <summary>
        /// Volume部分高度
        /// </summary>
        private const double VolumePart = 2;

        /// <summary>
        /// 总共的部分
        /// </summary>
        private const double ToalPart = TrendPart + VolumePart;

        /// <summary>
        /// 底部时间显示高度
        /// </summary>
        private const double TimeHeight = 16;

        /// <summary>
        /// x座标
        /// </summary>
        private double _x;

        /// <summary>
        /// y座标
        /// </summary>
        private double _y;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TrendCrossLine()
        {
            // An almost transparent but non-null background keeps the whole control hit-testable
            // in WPF, so it receives mouse moves over empty areas where a null background would
            // let them pass through.
            Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
        }

        /// <summary>
        /// X坐标
        /// </summary>
        public double PositonX
        {
            get
            {
                return _x;
            }
            // Setting a position does not invalidate the control; the new value shows at the next
            // render, such as the one OnMouseMove requests.
            set
            {
                _x = value;
            }
        }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double PositonY
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        /// <summary>
        /// 重绘函数
        /// </summary>
        /// <param name="dc">绘图对象</param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // While the left button is down nothing is drawn, so a drag shows an empty overlay.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                DrawCrossLine(dc, _x, _y);
            }
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="e">事件</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point pos = e.GetPosition(this);
            _x = pos.X;
            _y = pos.Y;
            InvalidateVisual();
        }

        /// <summary>
        /// 画表格
        /// </summary>
        /// <param name="dc">绘图对象</param>
        /// <param name="x">x坐标</param>
        /// <param name="y">y坐标</param>
        private void DrawCrossLine(DrawingContext dc, double x, double y)
        {
            // Truncating and adding 0.5 puts a 1-pixel line on a pixel centre so it draws sharp; x
            // = 37.8 gives 37.5.
            double nowX = (int)x + 0.5;
            double nowY = (int)y + 0.5;

            Pen pen = DrawingColors.GetPen(100, 100, 100, 1, 125);

            // With TrendPart 6 and VolumePart 2 the ratio is 8 / 8 = 1, so maxY is ActualHeight
            // minus TimeHeight; a 416-pixel control gives 400, and a pointer below that draws
            // nothing.
            double offsetHeight = (TrendPart + VolumePart) / ToalPart;
            double maxY = offsetHeight * (ActualHeight - TimeHeight);

            if (nowY < maxY)
            {
                // 竖线
                dc.DrawLine(pen, new Point(nowX, 0), new Point(nowX, nowY - 2));
                // Each line is split into two segments that leave a 4-pixel gap centred on the
                // pointer; the vertical one ends at maxY, not at the control bottom.
                dc.DrawLine(pen, new Point(nowX, nowY + 2), new Point(nowX, maxY));

                // 横线
                dc.DrawLine(pen, new Point(0, nowY), new Point(nowX - 2, nowY));
                dc.DrawLine(pen, new Point(nowX + 2, nowY), new Point(ActualWidth, nowY));
            }
        }
    }
}
