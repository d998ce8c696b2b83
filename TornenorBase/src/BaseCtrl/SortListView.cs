/*
 * A ListView that sorts when a column header is clicked and can color alternating rows. A header
 * click resolves the column's property name, toggles the direction, and sorts with NaturalComparer
 * or plain SortDescriptions. Each row container gets a MultiBinding of its AlternationIndex and
 * the two brushes through AlternateBackgroundConverter. Every row is rebound when either brush
 * changes.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// 可排序列表：点击列头按该列排序（再次点击同一列反向），AltenateBgColor/AltenateBg2Color 设置时行背景交替
    /// </summary>
    public class SortListView : ListView
    {
        public static readonly DependencyProperty AltenateBgColorProperty =
            DependencyProperty.Register("AltenateBgColor", typeof(Brush), typeof(SortListView),
                new FrameworkPropertyMetadata(null, OnAlternateBrushChanged));

        public static readonly DependencyProperty AltenateBg2ColorProperty =
            DependencyProperty.Register("AltenateBg2Color", typeof(Brush), typeof(SortListView),
                new FrameworkPropertyMetadata(null, OnAlternateBrushChanged));

        /// <summary>
        /// These record the last sort, so clicking the same header again reverses it.
        /// </summary>
        private string _sortPropertyName;
        private ListSortDirection _sortDirection;

        public SortListView()
        {
            // AlternationIndex then cycles 0, 1, which matches the converter's even/odd choice.
            AlternationCount = 2;
            // Clicks from any column header bubble up to this one list-level handler.
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }

        /// <summary>
        /// 偶数行背景
        /// </summary>
        public Brush AltenateBgColor
        {
            get { return (Brush)GetValue(AltenateBgColorProperty); }
            set { SetValue(AltenateBgColorProperty, value); }
        }

        /// <summary>
        /// 奇数行背景
        /// </summary>
        public Brush AltenateBg2Color
        {
            get { return (Brush)GetValue(AltenateBg2ColorProperty); }
            set { SetValue(AltenateBg2ColorProperty, value); }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Each container is bound as it is generated, including containers created after a
            // brush change.
            ApplyAlternateBackground(element as Control);
        }

        private static void OnAlternateBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listView = (SortListView)d;
            for (var i = 0; i < listView.Items.Count; i++)
            {
                // Items without a generated container give null and are skipped. They are bound
                // later in PrepareContainerForItemOverride.
                listView.ApplyAlternateBackground(listView.ItemContainerGenerator.ContainerFromIndex(i) as Control);
            }
        }

        private void ApplyAlternateBackground(Control container)
        {
            if (container == null)
            {
                return;
            }
            // 未设置交替色时保留行样式自己的背景
            if (AltenateBgColor == null && AltenateBg2Color == null)
            {
                // Clearing also removes a binding set earlier if both brushes are later unset.
                BindingOperations.ClearBinding(container, BackgroundProperty);
                return;
            }
            // With only one brush set, rows of the other parity get a null Background.
            var binding = new MultiBinding { Converter = AlternateBackgroundConverter.Instance };
            binding.Bindings.Add(new Binding { Source = container, Path = new PropertyPath(AlternationIndexProperty) });
            binding.Bindings.Add(new Binding { Source = this, Path = new PropertyPath(AltenateBgColorProperty) });
            binding.Bindings.Add(new Binding { Source = this, Path = new PropertyPath(AltenateBg2ColorProperty) });
            container.SetBinding(BackgroundProperty, binding);
        }

        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            // 最右侧的填充列头不排序
            if (header == null || header.Role == GridViewColumnHeaderRole.Padding || header.Column == null)
            {
                return;
            }
            var propertyName = GetSortPropertyName(header.Column);
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }
            // The direction turns descending only when the same property was last sorted
            // ascending. A click on Price sorts ascending, a second click descending, a third
            // ascending again, and a click on Name always starts ascending.
            _sortDirection = propertyName == _sortPropertyName && _sortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;
            _sortPropertyName = propertyName;
            Sort(propertyName, _sortDirection);
        }

        private void Sort(string propertyName, ListSortDirection direction)
        {
            var source = ItemsSource ?? (IEnumerable)Items;
            // CustomSort exists only on ListCollectionView. Other views fall back to
            // SortDescriptions, which compare by the property's default order rather than
            // naturally.
            var listView = CollectionViewSource.GetDefaultView(source) as ListCollectionView;
            if (listView != null)
            {
                // 数值与文本都按自然顺序排
                listView.SortDescriptions.Clear();
                listView.CustomSort = new NaturalComparer(propertyName, direction);
                return;
            }
            Items.SortDescriptions.Clear();
            Items.SortDescriptions.Add(new SortDescription(propertyName, direction));
        }

        private static string GetSortPropertyName(GridViewColumn column)
        {
            var sortColumn = column as SortGridViewColumn;
            if (sortColumn != null && !string.IsNullOrEmpty(sortColumn.SortPropertyName))
            {
                return sortColumn.SortPropertyName;
            }
            // Columns with neither a SortPropertyName nor a Binding as DisplayMemberBinding give
            // null, and their header clicks are ignored.
            var binding = column.DisplayMemberBinding as Binding;
            return binding == null || binding.Path == null ? null : binding.Path.Path;
        }
    }
}
