namespace Tornenor.Base.Window
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shell;

    /// <summary>
    /// 无边框主窗口：系统标题栏与边框由模板代替。模板中 PART_TitleBar 用于拖动（双击最大化/还原），
    /// 最小化、关闭按钮用 SystemCommands 的命令，PART_MaximizeButton 切换最大化/还原。
    /// 派生窗口可用自己的模板加入其它部件（如主窗口的 TopMenu），保留这些部件名即可
    /// </summary>
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_MaximizeButton", Type = typeof(ButtonBase))]
    public class BorderlessWindow : System.Windows.Window
    {
        private static readonly Geometry MaximizeGlyph = Geometry.Parse("M 0 0 H 10 V 10 H 0 Z");
        private static readonly Geometry RestoreGlyph = Geometry.Parse("M 2 0 H 10 V 8 M 0 2 H 8 V 10 H 0 Z");

        private UIElement _titleBar;
        private ButtonBase _maximizeButton;

        static BorderlessWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BorderlessWindow), new FrameworkPropertyMetadata(typeof(BorderlessWindow)));
        }

        public BorderlessWindow()
        {
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = SystemParameters.CaptionHeight,
                ResizeBorderThickness = SystemParameters.WindowResizeBorderThickness,
                GlassFrameThickness = new Thickness(0),
                CornerRadius = new CornerRadius(0),
                UseAeroCaptionButtons = false
            });
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
        }

        public override void OnApplyTemplate()
        {
            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown -= OnTitleBarMouseLeftButtonDown;
            }
            if (_maximizeButton != null)
            {
                _maximizeButton.Click -= OnMaximizeClick;
            }
            base.OnApplyTemplate();
            _titleBar = GetTemplateChild("PART_TitleBar") as UIElement;
            _maximizeButton = GetTemplateChild("PART_MaximizeButton") as ButtonBase;
            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown += OnTitleBarMouseLeftButtonDown;
            }
            if (_maximizeButton != null)
            {
                _maximizeButton.Click += OnMaximizeClick;
            }
            UpdateMaximizeButton();
        }

        /// <summary>
        /// 恢复窗口的显示：隐藏或不在任务栏的窗口重新显示并激活，最大化/还原按钮与当前状态一致
        /// </summary>
        public void SetRestoreStyle()
        {
            ShowInTaskbar = true;
            if (!IsVisible)
            {
                Show();
            }
            Activate();
            UpdateMaximizeButton();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            UpdateMaximizeButton();
        }

        private void UpdateMaximizeButton()
        {
            if (_maximizeButton == null)
            {
                return;
            }
            var maximized = WindowState == WindowState.Maximized;
            var glyph = _maximizeButton.Content as System.Windows.Shapes.Path;
            if (glyph != null)
            {
                glyph.Data = maximized ? RestoreGlyph : MaximizeGlyph;
            }
            _maximizeButton.ToolTip = maximized ? "还原" : "最大化";
        }

        private void ToggleMaximize()
        {
            if (WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(this);
            }
            else
            {
                SystemCommands.MaximizeWindow(this);
            }
        }

        private void OnMaximizeClick(object sender, RoutedEventArgs e)
        {
            ToggleMaximize();
        }

        private void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // WindowChrome 生效时标题区域由系统处理拖动；这里处理未生效时的拖动与双击
            if (e.ClickCount == 2)
            {
                ToggleMaximize();
            }
            else
            {
                DragMove();
            }
        }
    }
}
