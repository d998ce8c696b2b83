using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Indicator.Core;
using Tornenor.Quote.Core;
using Tornenor.Quote.View.DrawingTool;
using IndicatorParam = Tornenor.Indicator.Core.IndicatorParam;

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// K线价格图的画布: the candles, the lines of one main-chart indicator laid over them, the
    /// price axis in LeftLayout and the drawing tools of the price host.
    /// </summary>
    public class CandleCanvas : CandleCanvasBase
    {
        private string _overlayName = "MA";

        public CandleCanvas()
        {
            DrawingToolHostType = EHostType.ECandlePriceType;
        }

        /// <summary>
        /// Shows the overlay indicator's name, parameters and values.
        /// </summary>
        public HorizontalInfoBox OverlayInfoBox { private get; set; }

        /// <summary>
        /// The main-chart indicator drawn over the candles.
        /// </summary>
        public string OverlayName
        {
            get { return _overlayName; }
        }

        public override void GotPriceList(CandleList list)
        {
            DataList = list;
            AddDrawingObj(DrawingObject.DrawingIdCandle, list.Opens, new Color(), 1, DrawingObjectType.CandleLine);
            var candle = DrawingObjects[DrawingObject.DrawingIdCandle];
            candle.Vals1 = list.Closes;
            candle.Vals2 = list.Highs;
            candle.Vals3 = list.Lows;
            base.GotPriceList(list);
            InvalidateVisual();
        }

        /// <summary>
        /// The overlay is recalculated on the new bars.
        /// </summary>
        public override void GotBarCollection(IBarCollection barCollection)
        {
            base.GotBarCollection(barCollection);
            SetOverlay(_overlayName);
        }

        /// <summary>
        /// Replaces the overlay by the named indicator with its saved parameters. Without valid
        /// bars only the name is kept for the next bars.
        /// </summary>
        public void SetOverlay(string name)
        {
            _overlayName = name;
            if (QuoteUtil.NullOrInvalid(BarCollection))
            {
                return;
            }
            RemoveObjectById(OverlayInfoBox.GetCurrentKeys());
            OverlayInfoBox.Clear();

            var type = IndicatorLoader.Instance().GetIndicatorType(name);
            var indicator = IndicatorLoader.Instance().CreateIndicator(name, new object[] { BarCollection });
            if (type == null || indicator == null)
            {
                InvalidateVisual();
                return;
            }
            var config = IndicatorConfiguration.Instance().GetConfig(name);
            var paramProperties = type.GetProperties().Where(p => Attribute.IsDefined(p, typeof(IndicatorParam), false)).ToList();
            if (config != null)
            {
                foreach (var paramConfig in config.IndicatorValue)
                {
                    var property = paramProperties.FirstOrDefault(p => p.Name == paramConfig.ParamKey);
                    if (property != null)
                    {
                        property.SetValue(indicator, paramConfig.ParamValue);
                    }
                }
            }
            indicator.Caculate();

            // The header reads like "MA(5,10,20,60)".
            var values = paramProperties.Select(p => Convert.ToString(p.GetValue(indicator), CultureInfo.InvariantCulture)).ToList();
            OverlayInfoBox.SetHeader(values.Count > 0 ? name + "(" + string.Join(",", values) + ")" : name);
            foreach (var property in type.GetProperties())
            {
                var output = Attribute.GetCustomAttribute(property, typeof(IndicatorOut), false) as IndicatorOut;
                var series = output != null ? property.GetValue(indicator) as ISeries : null;
                if (series != null)
                {
                    OverlayInfoBox.Add(output.Identify, output.DrawingColor);
                    AddDrawingObj(output.Identify, series.Data, output.DrawingColor, 1, DrawingObjectType.MaLine);
                }
            }
            InvalidateVisual();
        }

        /// <summary>
        /// Shows the overlay values of the bar at index.
        /// </summary>
        public void SetInfoBox(int index)
        {
            foreach (var id in OverlayInfoBox.GetCurrentKeys())
            {
                DrawingObject obj;
                if (DrawingObjects.TryGetValue(id, out obj) && index >= 0 && index < obj.Vals.Length)
                {
                    OverlayInfoBox.SetText(id, double.IsNaN(obj.Vals[index]) ? "--" : CommonUtil.FormatPrice(obj.Vals[index], RelatedSecurity));
                }
            }
        }

        /// <summary>
        /// Carries a tick of this security into the last bar when that bar is today's; returns
        /// whether the bar changed.
        /// </summary>
        public bool GotTick(Tick tick)
        {
            if (RelatedSecurity == null || DataList == null || DataList.ItemCount == 0 || tick.Code != RelatedSecurity.Code || tick.NewPrice <= 0)
            {
                return false;
            }
            int last = DataList.ItemCount - 1;
            if (DataList.Dates[last] != long.Parse(DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture)))
            {
                return false;
            }
            DataList.Closes[last] = tick.NewPrice;
            DataList.Highs[last] = Math.Max(DataList.Highs[last], tick.NewPrice);
            DataList.Lows[last] = Math.Min(DataList.Lows[last], tick.NewPrice);
            InvalidateVisual();
            return true;
        }

        public override void Clear()
        {
            OverlayInfoBox.Clear();
            base.Clear();
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            // Two pixels stay free at the top and the bottom, so the highest and lowest bars are
            // not cut by the edges.
            ChartTop = 2;
            ChartHeight = TotalHeight - 4;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            InitLayout();
            if (TotalWidth <= 0 || TotalHeight <= 0)
            {
                return;
            }
            DrawBackground(dc);
            DrawGrid(dc, 0, 0, TotalWidth, TotalHeight, MaxPriceLines);
            if (RelatedSecurity != null && DataList != null && InitDrawRegion())
            {
                Highest = CalcHighestRegionPrice();
                Lowest = CalcLowestRegionPrice();
                // A flat window is opened by one price step each way, so the price scale never
                // divides by zero.
                if (Highest <= Lowest)
                {
                    Highest += RelatedSecurity.PriceChangeUnit;
                    Lowest -= RelatedSecurity.PriceChangeUnit;
                }
                DrawChart(dc);
                DrawCoordinate();
                DrawingToolEngine.GetInstance().DrawCanvas(dc, this,
                    new Rect(new Point(ChartLeft, ChartTop), new Size(ChartWidth, ChartHeight)));
            }
        }

        /// <summary>
        /// 画左侧价格坐标
        /// </summary>
        private void DrawCoordinate()
        {
            if (LeftLayout == null)
            {
                return;
            }
            SetCoordinateList(RelatedSecurity.Decimals);
            LeftLayout.Children.Clear();
            for (int i = 0; i < MaxPriceLines + 2; i++)
            {
                var textBlock = new TextBlock
                {
                    Margin = new Thickness(1),
                    FontSize = 12,
                    Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush,
                    Text = CoordinateList[i],
                    SnapsToDevicePixels = true
                };
                LeftLayout.Children.Add(textBlock);
                Canvas.SetRight(textBlock, 1);
                // The labels sit just under their grid lines; the last one is lifted above the
                // bottom edge.
                double y = i * (ActualHeight / (MaxPriceLines + 1));
                Canvas.SetTop(textBlock, i == MaxPriceLines + 1 ? y - 16 : y);
            }
        }
    }
}
