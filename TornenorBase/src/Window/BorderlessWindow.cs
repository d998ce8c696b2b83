/*
 * Base window whose caption buttons live in the derived template. Minimize and close run through
 * command bindings added in the constructor. The maximize button is found by name in
 * OnApplyTemplate and toggles between maximized and normal. Whenever the template, the window
 * state or SetRestoreStyle changes things, UpdateMaximizeButton resets the button's path glyph and
 * tooltip to match.
 */
namespace Tornenor.Base.Window
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// 无边框主窗口：系统标题栏与边框由派生窗口的模板代替。
    /// 最小化、关闭按钮用 SystemCommands 的命令，PART_MaximizeButton 切换最大化/还原
    /// </summary>
    [TemplatePart(Name = "PART_MaximizeButton", Type = typeof(ButtonBase))]
    public class BorderlessWindow : System.Windows.Window
    {
        /// <summary>
        /// Both glyphs are path markup in a 10 by 10 box. Maximize is one closed square. Restore is
        /// a closed square with a second, open outline offset up and to the right behind it.
        /// </summary>
        private static readonly Geometry MaximizeGlyph = Geometry.Parse("M 0 0 H 10 V 10 H 0 Z");
        private static readonly Geometry RestoreGlyph = Geometry.Parse("M 2 0 H 10 V 8 M 0 2 H 8 V 10 H 0 Z");

        private ButtonBase _maximizeButton;

        static BorderlessWindow()
        {
            // Points the default style lookup at the BorderlessWindow style that ThemeInfo places
            // in this assembly's generic theme dictionary.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BorderlessWindow), new FrameworkPropertyMetadata(typeof(BorderlessWindow)));
        }

        public BorderlessWindow()
        {
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow(this)));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow(this)));
        }

        public override void OnApplyTemplate()
        {
            // The old button is unhooked first, so reapplying a template leaves no handler on a
            // button that is no longer used.
            if (_maximizeButton != null)
            {
                _maximizeButton.Click -= OnMaximizeClick;
            }
            base.OnApplyTemplate();
            _maximizeButton = GetTemplateChild("PART_MaximizeButton") as ButtonBase;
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
            // Only a Path set as the button's content has its glyph swapped; other content keeps
            // its look, while the tooltip still changes.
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
    }
}
