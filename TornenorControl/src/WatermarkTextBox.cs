/*
 * A TextBox whose only change is its own default style key, so its theme style is picked apart
 * from TextBox's.
 */
using System.Windows;
using System.Windows.Controls;

namespace TornenorControl
{
    /// <summary>
    /// 数值输入框(DoubleUpDown)的文本框
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        static WatermarkTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }
    }
}
