/*
 * Window whose frame and title bar come from its own template, found through the default style key
 * in Themes/Generic.xaml. WindowChrome keeps dragging by the top 28 pixels and resizing at the
 * edges.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;

namespace Tornenor.Expression.Controls
{
    /// <summary>
    /// 主题窗口：自绘标题栏（标题与关闭按钮），标题栏和边框用 BorderBrush 着色
    /// </summary>
    public class FXWindow : Window
    {
        static FXWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FXWindow), new FrameworkPropertyMetadata(typeof(FXWindow)));
        }

        public FXWindow()
        {
            // 系统边框与标题栏由模板代替：顶部 28 像素用于拖动窗口，边缘仍可调整大小
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 28,
                ResizeBorderThickness = new Thickness(4),
                GlassFrameThickness = new Thickness(0),
                CornerRadius = new CornerRadius(0),
                UseAeroCaptionButtons = false
            });
            // Without this binding, a button in the template that sends the system close command
            // would do nothing.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => Close()));
        }
    }
}
