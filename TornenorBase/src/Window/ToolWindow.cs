/*
 * A tool-style window kept off the taskbar, whose colours follow the QuoteBackgroundBrush and
 * QuoteValueBrush resources dynamically.
 */
namespace Tornenor.Base.Window
{
    using System.Windows;

    /// <summary>
    /// 工具窗口：细标题栏、只有关闭按钮、不在任务栏显示
    /// </summary>
    public class ToolWindow : System.Windows.Window
    {
        public ToolWindow()
        {
            WindowStyle = WindowStyle.ToolWindow;
            ShowInTaskbar = false;
            SetResourceReference(BackgroundProperty, "QuoteBackgroundBrush");
            SetResourceReference(ForegroundProperty, "QuoteValueBrush");
        }
    }
}
