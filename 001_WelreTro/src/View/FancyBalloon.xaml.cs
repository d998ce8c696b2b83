/*
 * A user control whose only state is BalloonText. The text is held in a dependency property, so
 * bindings or styles can set it, and it starts as an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelreTro.View
{
    /// <summary>
    /// 托盘气泡：显示一条消息文本
    /// </summary>
    public partial class FancyBalloon : UserControl
    {
        public static readonly DependencyProperty BalloonTextProperty =
            DependencyProperty.Register("BalloonText", typeof(string), typeof(FancyBalloon), new FrameworkPropertyMetadata(string.Empty));

        public FancyBalloon()
        {
            InitializeComponent();
        }

        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }
    }
}
