/*
 * A FrameworkElement that draws itself in OnRender: slices on the left sized by each AssetClass's
 * Fund, and a legend on the right with one row per item. It listens to CollectionChanged on a
 * DataContext that implements INotifyCollectionChanged and redraws when items are added or
 * removed; changes inside an item raise nothing here. Slice and legend row both take their colour
 * from the palette by item index, so they always match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Tornenor.Quote.Core;
using WPFPieChart;

namespace CalleRel.Controls.PieChart
{
    /// <summary>
    /// 饼图: 按数据上下文(AssetClass 集合)的 Fund 画扇区, 右侧图例显示 Class 和 Percent.
    /// 集合变化时重画.
    /// </summary>
    public class PieChartLayout : FrameworkElement
    {
        /// <summary>
        /// The legend takes at most 120 pixels or half the width, whichever is less.
        /// </summary>
        private const double LegendWidth = 120;
        private const double LegendRowHeight = 18;
        private const double FontSize = 12;

        /// <summary>
        /// Colours cycle by index, so the sixth item reuses the first colour.
        /// </summary>
        private readonly Brush[] _palette =
            {
                DrawingColors.GetBrush(DrawingColors.QuoteValueRed),
                DrawingColors.GetBrush(DrawingColors.QuoteCandleUp),
                DrawingColors.GetBrush(DrawingColors.QuoteValueGreen),
                DrawingColors.GetBrush(DrawingColors.QuoteCandleDown),
                DrawingColors.GetBrush(DrawingColors.QuoteIndicator1)
            };

        private readonly Typeface _typeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal,
                                                           FontWeights.Normal, FontStretches.Normal);

        /// <summary>
        /// Kept so the handler can be removed from the old collection when the DataContext changes;
        /// otherwise the old collection would keep redrawing this element.
        /// </summary>
        private INotifyCollectionChanged _collection;

        public PieChartLayout()
        {
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_collection != null)
            {
                _collection.CollectionChanged -= OnCollectionChanged;
            }
            _collection = e.NewValue as INotifyCollectionChanged;
            if (_collection != null)
            {
                _collection.CollectionChanged += OnCollectionChanged;
            }
            InvalidateVisual();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // Items that are not AssetClass are skipped; a DataContext that is null or not
            // enumerable draws nothing.
            var items = (DataContext as IEnumerable)?.OfType<AssetClass>().ToList() ?? new List<AssetClass>();
            if (items.Count == 0)
            {
                return;
            }

            // With a size of 400 by 200: legend 120, diameter min(280, 200) - 4 = 196, radius 98,
            // centre (100, 100), legend starting at x 280.
            var legendWidth = Math.Min(LegendWidth, ActualWidth / 2);
            var diameter = Math.Min(ActualWidth - legendWidth, ActualHeight) - 4;
            if (diameter > 0)
            {
                var radius = diameter / 2;
                var center = new Point(radius + 2, ActualHeight / 2);
                DrawPie(dc, items, center, radius);
            }
            DrawLegend(dc, items, ActualWidth - legendWidth);
        }

        private void DrawPie(DrawingContext dc, List<AssetClass> items, Point center, double radius)
        {
            // 只有正值占扇区; 合计为 0 时不画.
            var total = items.Where(item => item.Fund > 0).Sum(item => item.Fund);
            if (total <= 0)
            {
                return;
            }
            // Angles start at the top. On screen, y grows downward, so increasing angles run
            // clockwise.
            var start = -Math.PI / 2;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Fund <= 0)
                {
                    continue;
                }
                // The colour is chosen by position in the full list, so a skipped item still uses
                // up its palette slot and keeps its legend colour.
                var brush = _palette[i % _palette.Length];
                // Funds 30 and 10 give a total of 40 and sweeps of 1.5π and 0.5π; the first sweep
                // exceeds π, so it is drawn as the large arc.
                var sweep = items[i].Fund / total * 2 * Math.PI;
                // An item holding the whole total would give an arc that ends where it starts,
                // which draws nothing, so a full circle is drawn instead.
                if (sweep >= 2 * Math.PI - 1e-9)
                {
                    dc.DrawEllipse(brush, null, center, radius, radius);
                    return;
                }
                var end = start + sweep;
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(center, true, true);
                    context.LineTo(new Point(center.X + radius * Math.Cos(start), center.Y + radius * Math.Sin(start)), false, false);
                    context.ArcTo(new Point(center.X + radius * Math.Cos(end), center.Y + radius * Math.Sin(end)),
                                  new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, false, false);
                }
                geometry.Freeze();
                dc.DrawGeometry(brush, null, geometry);
                start = end;
            }
        }

        private void DrawLegend(DrawingContext dc, List<AssetClass> items, double left)
        {
            var foreground = (TryFindResource("QuoteValueBrush") as Brush) ?? DrawingColors.GetBrush(DrawingColors.QuoteValue);
            // Rows are centred vertically: two items at height 200 start at (200 - 36) / 2 = 82,
            // giving rows at 82 and 100; each 10-pixel swatch sits 4 pixels into its row.
            var top = (ActualHeight - items.Count * LegendRowHeight) / 2;
            for (int i = 0; i < items.Count; i++)
            {
                var y = top + i * LegendRowHeight;
                dc.DrawRectangle(_palette[i % _palette.Length], null, new Rect(left, y + 4, 10, 10));
                var text = string.Format("{0} {1}", items[i].Class, items[i].Percent);
                var ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, _typeface,
                                           FontSize, foreground, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                dc.DrawText(ft, new Point(left + 14, y + 1));
            }
        }
    }
}
