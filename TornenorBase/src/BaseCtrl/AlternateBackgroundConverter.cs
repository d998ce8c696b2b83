/*
 * Picks a row brush by AlternationIndex parity, so SortListView can bind alternating row
 * backgrounds.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// 行背景：values 为 (AlternationIndex, 第一色, 第二色)，偶数行取第一色，奇数行取第二色
    /// </summary>
    internal class AlternateBackgroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// SortListView reuses this shared instance in every row binding.
        /// </summary>
        public static readonly AlternateBackgroundConverter Instance = new AlternateBackgroundConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-int first value counts as row 0 and gets the first brush. For index 3, 3 % 2
            // == 1, so the result is values[2].
            var index = values[0] is int ? (int)values[0] : 0;
            return index % 2 == 0 ? values[1] : values[2];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
