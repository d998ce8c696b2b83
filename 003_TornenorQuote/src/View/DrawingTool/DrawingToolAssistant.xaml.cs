/*
 * Shows a tool window of drawing-tool buttons and reports the user's choice to subscribers through
 * SelectToolEvent. The click handler turns each button's Tag string into an EDrawingToolType value
 * and raises the event with it. SetEnable switches a mask grid on or off. Closing the window
 * removes all subscribers, so no choice is reported after it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.ComponentModel;
using Tornenor.Base.Window;

namespace Tornenor.Quote.View.DrawingTool
{
    public partial class DrawingToolAssistant : ToolWindow
    {
        /// <summary>
        /// Raised only from SelectTool_OnClick, once per click whose Tag matches a known name.
        /// </summary>
        public event SelectToolDelegete SelectToolEvent;

        public delegate void SelectToolDelegete(EDrawingToolType type);

        public DrawingToolAssistant()
        {
            InitializeComponent();
            // The handler is attached in the constructor so that subscribers are detached for
            // every instance when it closes.
            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // Setting the event to null drops every handler at once. After this, the null check in
            // the click handler fails and clicks report nothing.
            SelectToolEvent = null;
        }

        public void SetEnable(bool enable)
        {
            if (MaskGrid != null)
            {
                // The mapping is inverted: SetEnable(true) collapses MaskGrid and SetEnable(false)
                // makes it visible.
                MaskGrid.Visibility = enable ? Visibility.Collapsed : Visibility.Visible; 
            }
        }

        private void SelectTool_OnClick(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click is ignored and the Tag is never read.
            if (SelectToolEvent != null)
            {
                Button btn = sender as Button;
                // Tags are matched as exact strings. For example, Tag "ArcLine" raises EArc,
                // "Parallel" raises EParallelLine and "Reset" raises ENone. A sender that is not a
                // Button, or a Tag not listed here, raises nothing.
                if (btn != null && btn.Tag.ToString() == "Reset") SelectToolEvent(EDrawingToolType.ENone);
                else if (btn != null && btn.Tag.ToString() == "Line") SelectToolEvent(EDrawingToolType.ELine);
                else if (btn != null && btn.Tag.ToString() == "StraightLine") SelectToolEvent(EDrawingToolType.EStraightLine);
                else if (btn != null && btn.Tag.ToString() == "ArcLine") SelectToolEvent(EDrawingToolType.EArc);
                else if (btn != null && btn.Tag.ToString() == "ArrowUp") SelectToolEvent(EDrawingToolType.EArrowUp);
                else if (btn != null && btn.Tag.ToString() == "ArrowDown") SelectToolEvent(EDrawingToolType.EArrowDown);
                else if (btn != null && btn.Tag.ToString() == "Text") SelectToolEvent(EDrawingToolType.EText);
                else if (btn != null && btn.Tag.ToString() == "Rectangle") SelectToolEvent(EDrawingToolType.ERectangle);
                else if (btn != null && btn.Tag.ToString() == "Circle") SelectToolEvent(EDrawingToolType.ECircle);
                else if (btn != null && btn.Tag.ToString() == "Parallel") SelectToolEvent(EDrawingToolType.EParallelLine);
                else if (btn != null && btn.Tag.ToString() == "StopSpeed") SelectToolEvent(EDrawingToolType.EStopSpeed);
                else if (btn != null && btn.Tag.ToString() == "Gann") SelectToolEvent(EDrawingToolType.EGann);
                else if (btn != null && btn.Tag.ToString() == "GoldCut") SelectToolEvent(EDrawingToolType.EGoldCut);
                else if (btn != null && btn.Tag.ToString() == "Wave") SelectToolEvent(EDrawingToolType.EWave);
                else if (btn != null && btn.Tag.ToString() == "Percent") SelectToolEvent(EDrawingToolType.EPercent);
                else if (btn != null && btn.Tag.ToString() == "LinearA") SelectToolEvent(EDrawingToolType.ELinearA);
                else if (btn != null && btn.Tag.ToString() == "LinearB") SelectToolEvent(EDrawingToolType.ELinearB);
                else if (btn != null && btn.Tag.ToString() == "LinearC") SelectToolEvent(EDrawingToolType.ELinearC);
                else if (btn != null && btn.Tag.ToString() == "Cycle") SelectToolEvent(EDrawingToolType.ECycle);
                else if (btn != null && btn.Tag.ToString() == "Fibonacci") SelectToolEvent(EDrawingToolType.EFibonacci);
                else if (btn != null && btn.Tag.ToString() == "BackStep") SelectToolEvent(EDrawingToolType.EBackStep);
                else if (btn != null && btn.Tag.ToString() == "DeleteAll") SelectToolEvent(EDrawingToolType.EDeleteAll);
                else if (btn != null && btn.Tag.ToString() == "Save") SelectToolEvent(EDrawingToolType.ESave);
            }
        }
    }
}
