// Stands in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): only the attached TimePicker.DefaultText
// that the program sets on its date pickers.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Holds the attached DefaultText: the text a picker shows while it has no value.
    /// </summary>
    public static class TimePicker
    {
        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.RegisterAttached("DefaultText", typeof(string), typeof(TimePicker),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        public static string GetDefaultText(DependencyObject element)
        {
            return (string)element.GetValue(DefaultTextProperty);
        }

        public static void SetDefaultText(DependencyObject element, string value)
        {
            element.SetValue(DefaultTextProperty, value);
        }
    }
}
