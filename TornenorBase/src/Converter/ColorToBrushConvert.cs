/*
 * Turns a Color, color text or Brush into a Brush for bindings, and turns a SolidColorBrush back
 * into its Color.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Tornenor.Base.Converter
{
    /// <summary>
    /// 颜色转画刷：Color 或颜色文本（如 "#FF343434"、"Red"）转为纯色画刷，画刷原样返回
    /// </summary>
    public class ColorToBrushConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values that can't be converted give UnsetValue, so the target keeps its fallback or
            // default.
            return ToBrush(value) ?? DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var brush = value as SolidColorBrush;
            // Only a SolidColorBrush converts back; any other value gives UnsetValue.
            return brush == null ? DependencyProperty.UnsetValue : (object)brush.Color;
        }

        /// <summary>
        /// Shared with ColorToBrushKeyConvert. Returns null for null, empty text, unparsable text,
        /// and any other type.
        /// </summary>
        internal static Brush ToBrush(object value)
        {
            var brush = value as Brush;
            if (brush != null)
            {
                return brush;
            }
            if (value is Color)
            {
                brush = new SolidColorBrush((Color)value);
                // A frozen brush can't be modified and can be used from any thread.
                brush.Freeze();
                return brush;
            }
            var text = value as string;
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    // Valid text parses to a Color, which the recursive call wraps in a frozen
                    // brush. Bad text throws FormatException and gives null.
                    return ToBrush(ColorConverter.ConvertFromString(text));
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            return null;
        }
    }
}
