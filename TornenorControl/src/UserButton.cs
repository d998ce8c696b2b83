/*
 * A Button with a Marked dependency property, false by default, for tab-style selection. Marked
 * only stores the flag, and how it shows depends on the style. The static constructor routes
 * default style lookup to this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace TornenorControl
{
    /// <summary>
    /// 可标记的按钮：Marked 为 true 时按选中状态显示（用作页签按钮）
    /// </summary>
    public class UserButton : Button
    {
        public static readonly DependencyProperty MarkedProperty =
            DependencyProperty.Register("Marked", typeof(bool), typeof(UserButton),
                new FrameworkPropertyMetadata(false));

        static UserButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UserButton), new FrameworkPropertyMetadata(typeof(UserButton)));
        }

        /// <summary>
        /// 是否处于标记（选中）状态
        /// </summary>
        public bool Marked
        {
            get { return (bool)GetValue(MarkedProperty); }
            set { SetValue(MarkedProperty, value); }
        }
    }
}
