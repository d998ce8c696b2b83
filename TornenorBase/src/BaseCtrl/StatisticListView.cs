/*
 * A SortListView with a FooterObj property for a totals object. This class only stores the
 * property and sets its own default style key.
 */
using System.Windows;

namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// 带合计行的可排序列表：FooterObj 按列表的同一组列显示在列表底部，不参与排序
    /// </summary>
    public class StatisticListView : SortListView
    {
        public static readonly DependencyProperty FooterObjProperty =
            DependencyProperty.Register("FooterObj", typeof(object), typeof(StatisticListView),
                new FrameworkPropertyMetadata(null));

        static StatisticListView()
        {
            // The style keyed to StatisticListView is used instead of the one inherited from
            // ListView.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StatisticListView), new FrameworkPropertyMetadata(typeof(StatisticListView)));
        }

        /// <summary>
        /// 合计行对象
        /// </summary>
        public object FooterObj
        {
            get { return GetValue(FooterObjProperty); }
            set { SetValue(FooterObjProperty, value); }
        }
    }
}
