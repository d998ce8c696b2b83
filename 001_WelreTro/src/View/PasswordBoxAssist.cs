/*
 * Two handlers keep the attached property and PasswordBox.Password in step. Each one writes only
 * when the two values differ, so a change made on one side does not loop back through the other.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelreTro.View
{
    /// <summary>
    /// 让 PasswordBox 的密码可以绑定：附加属性 Password 与框中的密码双向同步
    /// </summary>
    public static class PasswordBoxAssist
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxAssist),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        static PasswordBoxAssist()
        {
            // Registered once for every PasswordBox; the static constructor runs before
            // PasswordProperty is first used, so any box using the property is covered.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnBoxPasswordChanged));
        }

        public static string GetPassword(DependencyObject element)
        {
            return (string)element.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject element, string value)
        {
            element.SetValue(PasswordProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;
            // A null value clears the box.
            var password = (string)e.NewValue ?? string.Empty;
            if (box != null && box.Password != password)
            {
                box.Password = password;
            }
        }

        private static void OnBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            // 只同步用了本附加属性的密码框
            if (box.ReadLocalValue(PasswordProperty) != DependencyProperty.UnsetValue && GetPassword(box) != box.Password)
            {
                // SetCurrentValue keeps the binding in place instead of replacing it with a local
                // value, so the new password flows back to the source.
                box.SetCurrentValue(PasswordProperty, box.Password);
            }
        }
    }
}
