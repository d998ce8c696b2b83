/*
 * Builds a borderless, topmost, centred splash window in code. It is a dark DockPanel with a
 * single status line at the bottom and arbitrary content filling the rest. SizeToContent grows the
 * window to fit its content, but it never goes below 400 by 240.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Base.Splash
{
    /// <summary>
    /// 启动画面窗口：上方为 SetContentObject 给出的内容，下方为当前加载步骤
    /// </summary>
    internal class SplashWindow : System.Windows.Window
    {
        private readonly ContentControl _content;
        private readonly TextBlock _message;

        public SplashWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SizeToContent = SizeToContent.WidthAndHeight;
            MinWidth = 400;
            MinHeight = 240;
            Background = new SolidColorBrush(Color.FromRgb(52, 52, 52));
            BorderBrush = new SolidColorBrush(Color.FromRgb(79, 79, 79));
            BorderThickness = new Thickness(1);

            _content = new ContentControl();
            // CharacterEllipsis cuts off overlong status text with an ellipsis, so the bottom row
            // stays one line high.
            _message = new TextBlock
            {
                Margin = new Thickness(12, 6, 12, 10),
                Foreground = new SolidColorBrush(Color.FromRgb(222, 222, 222)),
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            var root = new DockPanel { LastChildFill = true };
            // The message is added first and docked to the bottom, so the content, added last,
            // fills the remaining space through LastChildFill.
            DockPanel.SetDock(_message, Dock.Bottom);
            root.Children.Add(_message);
            root.Children.Add(_content);
            Content = root;
        }

        public void ShowMessage(string message)
        {
            _message.Text = message;
        }

        public void SetContent(object content)
        {
            _content.Content = content;
        }
    }
}
