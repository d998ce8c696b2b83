/*
 * A GridViewColumn that names the property SortListView sorts by when this column's header is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// 可排序的列：SortPropertyName 为点击列头时排序所依据的属性名
    /// </summary>
    public class SortGridViewColumn : GridViewColumn
    {
        /// <summary>
        /// A null or empty value makes SortListView use the column's DisplayMemberBinding path
        /// instead.
        /// </summary>
        public static readonly DependencyProperty SortPropertyNameProperty =
            DependencyProperty.Register("SortPropertyName", typeof(string), typeof(SortGridViewColumn),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// 排序属性名
        /// </summary>
        public string SortPropertyName
        {
            get { return (string)GetValue(SortPropertyNameProperty); }
            set { SetValue(SortPropertyNameProperty, value); }
        }
    }
}
