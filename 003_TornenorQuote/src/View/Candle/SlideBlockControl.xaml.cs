/*
 * Hosts a SlideBlockCanvas and forwards security, price data, clearing and offsets to it, while
 * tracking the mouse over the canvas. Mouse down and mouse move both mark the control active and
 * record the pointer position; leaving the canvas clears the flag. SetChartOffsetIndex turns that
 * recorded position into an item index and asks the canvas to centre on it, so a position should
 * be recorded before it is called.
 */
using System.Windows;
using Tornenor.Base.Common;


namespace Tornenor.Quote.View.Candle {
    public partial class SlideBlockControl {
        public bool InControlFlag { get; set; }//控件是否活跃

        public Point InRectPoint { get; set; }//控件注入点(活跃时的点)

        public SlideBlockControl() {
            InitializeComponent();
            // The left column is sized from the canvas's LeftLayoutWidth.
            CanvasLeft.Width = slideBlockCanvas.LeftLayoutWidth;
            InControlFlag = false;

            slideBlockCanvas.MouseDown += TechView_MouseDown;
            slideBlockCanvas.MouseMove += TechView_MouseMove;
            slideBlockCanvas.MouseLeave += TechView_MouseLeave;
        }

        /// <summary>
        /// 设置显示的证券
        /// </summary>
        /// <param name="security">证券</param>
        public void SetSecurity(Security security) {
            slideBlockCanvas.RelatedSecurity = security;
        }

        /// <summary>
        /// 收到价格列表
        /// </summary>
        /// <param name="list">价格列表</param>
        public void GotPriceList(CandleList list) {
            slideBlockCanvas.GotPriceList(list);
        }

        /// <summary>
        /// 清屏
        /// </summary>
        public void Clear() {
            slideBlockCanvas.Clear();
        }

        /// <summary>
        /// 设置TechView中CandleCanvas X轴的Offset值
        /// </summary>
        /// <param name="offset">偏移值</param>
        /// <param name="isAbsolute">绝对值模式</param>
        public void SetChartOffset(double offset, bool isAbsolute = false) {
            slideBlockCanvas.SetChartOffset(offset, isAbsolute);
        }

        /// <summary>
        /// 设置canvas的startIndex
        /// </summary>
        public void SetChartOffsetIndex() {
            // The X position maps proportionally onto the whole list; for example, X 300 on a
            // 600-pixel chart with 1000 items gives index 500.
            int startIndex = (int)(InRectPoint.X / slideBlockCanvas.ChartWidth * slideBlockCanvas.TotalItemCount);
            slideBlockCanvas.SetChartOffsetIndex(startIndex);
        }

        private void TechView_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            InControlFlag = true;
            InRectPoint = e.GetPosition(slideBlockCanvas);
        }

        private void TechView_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            InControlFlag = true;
            InRectPoint = e.GetPosition(slideBlockCanvas);
        }

        private void TechView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
            // Only the flag is cleared; InRectPoint keeps the last recorded position.
            InControlFlag = false;
        }
    }
}
