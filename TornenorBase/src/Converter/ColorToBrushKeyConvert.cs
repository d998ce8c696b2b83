/*
 * Converts a theme resource key or a color value into a Brush through ColorToBrushConvert.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Tornenor.Base.Core;

namespace Tornenor.Base.Converter
{
    /// <summary>
    /// 颜色键转画刷：值为资源键时取当前主题中该键的画刷或颜色，否则按 ColorToBrushConvert 转换
    /// </summary>
    public class ColorToBrushKeyConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value as string;
            if (!string.IsNullOrEmpty(key))
            {
                // When FindRsource returns null, the original text is kept, so color text such as
                // "Red" still converts.
                value = CoreResource.FindRsource(key) ?? value;
            }
            // Resources that are not a Brush or Color give UnsetValue.
            return ColorToBrushConvert.ToBrush(value) ?? DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
