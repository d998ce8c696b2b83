/*
 * Builds a themed message box in code on top of FXWindow. The constructor makes a non-resizable,
 * size-to-content window, colours the border by trade direction, adds buttons for the requested
 * MessageBoxButton set, and lays out an optional icon beside wrapping text. Result starts at what
 * closing without a button should mean. Each button's click stores its own result and closes the
 * window, so callers read Result after it closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Tornenor.Expression.Controls
{
    /// <summary>
    /// FXMessageManager 显示的主题消息框；Result 为用户按下的按钮
    /// </summary>
    internal class FXMessageBox : FXWindow
    {
        /// <summary>
        /// Frozen so these shared static brushes are read-only and usable from any thread that
        /// creates a box.
        /// </summary>
        private static readonly Brush BuyBrush = Freeze(new SolidColorBrush(Color.FromRgb(209, 84, 76)));
        private static readonly Brush SellBrush = Freeze(new SolidColorBrush(Color.FromRgb(46, 160, 90)));

        public FXMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon, MsgDirection direction)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            MinWidth = 240;
            // Other directions keep FXWindow's border brush; Right changes only the button
            // alignment.
            if (direction == MsgDirection.Buy)
            {
                BorderBrush = BuyBrush;
            }
            else if (direction == MsgDirection.Sell)
            {
                BorderBrush = SellBrush;
            }

            // Buttons are right-aligned for MsgDirection.Right and centred for every other
            // direction.
            var buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(12, 0, 12, 12),
                HorizontalAlignment = direction == MsgDirection.Right ? HorizontalAlignment.Right : HorizontalAlignment.Center
            };
            // 关闭窗口（Esc 或关闭按钮）时的结果与系统消息框一致：有取消按钮为 Cancel，只有确定为 OK，是/否为 No
            switch (button)
            {
                // Any other button set, such as YesNoCancel, falls to the default case and shows
                // only OK.
                case MessageBoxButton.OKCancel:
                    Result = MessageBoxResult.Cancel;
                    AddButton(buttons, "确定", MessageBoxResult.OK, true, false);
                    AddButton(buttons, "取消", MessageBoxResult.Cancel, false, true);
                    break;
                case MessageBoxButton.YesNo:
                    Result = MessageBoxResult.No;
                    AddButton(buttons, "是", MessageBoxResult.Yes, true, false);
                    AddButton(buttons, "否", MessageBoxResult.No, false, true);
                    break;
                default:
                    Result = MessageBoxResult.OK;
                    // The single OK button is both default and cancel, so Enter and Esc both press
                    // it.
                    AddButton(buttons, "确定", MessageBoxResult.OK, true, true);
                    break;
            }

            var body = new DockPanel { Margin = new Thickness(16) };
            var glyph = CreateIcon(icon);
            if (glyph != null)
            {
                DockPanel.SetDock(glyph, Dock.Left);
                body.Children.Add(glyph);
            }
            body.Children.Add(new TextBlock
            {
                Text = text,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 420,
                VerticalAlignment = VerticalAlignment.Center
            });

            // The buttons are added first and docked to the bottom, so the body, as the last
            // child, fills the remaining space.
            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(body);
            Content = root;
        }

        /// <summary>
        /// 用户的选择
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// IsDefault lets Enter press the button and IsCancel lets Esc press it. The click sets
        /// Result before Close, so the value is in place once the window has closed.
        /// </summary>
        private void AddButton(Panel panel, string text, MessageBoxResult result, bool isDefault, bool isCancel)
        {
            var button = new Button
            {
                Content = text,
                MinWidth = 72,
                Margin = new Thickness(6, 0, 6, 0),
                Padding = new Thickness(8, 2, 8, 2),
                IsDefault = isDefault,
                IsCancel = isCancel
            };
            button.Click += (s, e) =>
            {
                Result = result;
                Close();
            };
            panel.Children.Add(button);
            if (isDefault)
            {
                // Focus waits for Loaded, because the button cannot take focus before the window
                // is shown.
                Loaded += (s, e) => button.Focus();
            }
        }

        /// <summary>
        /// Error, Question and Information (and the values equal to them) get a mark on a coloured
        /// circle; Warning, None and the rest return null and no icon is docked.
        /// </summary>
        private static FrameworkElement CreateIcon(MessageBoxImage icon)
        {
            string mark;
            Color color;
            switch (icon)
            {
                case MessageBoxImage.Error:
                    mark = "×";
                    color = Color.FromRgb(209, 52, 56);
                    break;
                case MessageBoxImage.Question:
                    mark = "?";
                    color = Color.FromRgb(39, 120, 200);
                    break;
                case MessageBoxImage.Information:
                    mark = "i";
                    color = Color.FromRgb(39, 120, 200);
                    break;
                default:
                    return null;
            }
            var grid = new Grid { Width = 32, Height = 32, Margin = new Thickness(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top };
            // The ellipse fills the 32 by 32 grid and the mark is centred on top of it.
            grid.Children.Add(new Ellipse { Fill = new SolidColorBrush(color) });
            grid.Children.Add(new TextBlock
            {
                Text = mark,
                Foreground = Brushes.White,
                FontSize = 20,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            });
            return grid;
        }

        private static Brush Freeze(Brush brush)
        {
            // Returns the same brush after freezing, so it can be used directly in a field
            // initializer.
            brush.Freeze();
            return brush;
        }
    }
}
