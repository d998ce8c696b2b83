/*
 * Draws one selected technical indicator in a panel under a candle chart. When a bar collection
 * arrives, the current indicator is selected again on the UI thread. SetIndicator creates the
 * indicator through the loader, applies saved integer parameters by reflection, runs Caculate,
 * builds the info-box header, and registers each output series as a drawing object. OnRender then
 * scans those drawing objects over the visible bar window to find the vertical range, draws the
 * chart and rebuilds the left-side axis labels. Changing CurrentIndicatorName also moves this
 * canvas to a new key in the drawing-tool engine's host table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Threading;
using Tornenor.Base.API;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Util;
using Tornenor.Indicator.Core;
using Tornenor.Quote.Core;
using IndicatorParam = Tornenor.Indicator.Core.IndicatorParam;

namespace Tornenor.Quote.View.Candle
{
    public class IndicatorCanvas : IndicatorCanvasBase
    {
        /// <summary>
        /// Shared by all instances and replaced by each constructor; it supplies both the index
        /// used in host keys and the step used to skip keys that are already taken.
        /// </summary>
        public static List<string> IndicatorList;

        public IndicatorCanvas()
        {
            var list = IndicatorLoader.Instance().IndicatorDictionary.Keys.ToList();
            // Puts MACD first, then KDJ, then BOLL, then the rest in ordinal order, e.g.
            // {"RSI","BOLL","MACD","ATR"} becomes MACD, BOLL, ATR, RSI.
            list.Sort((s1, s2) => s1.Equals("MACD") ? -1 : s2.Equals("MACD") ? 1
                : s1.Equals("KDJ") ? -1 : s2.Equals("KDJ") ? 1 : s1.Equals("BOLL") ? -1 : s2.Equals("BOLL") ? 1 : String.Compare(s1, s2, StringComparison.Ordinal));
            IndicatorList = list;
            DrawingToolHostType = DrawingTool.EHostType.ECandleTechnicalIndex;
        }

        public HorizontalInfoBox IndicatorInfoBox { private get; set; }

        public IIndicator CurrentIndicator { get; set; }

        /// <summary>
        /// The setter reacts only to a change, so assigning "MACD" while it is still the default
        /// leaves the host key alone.
        /// </summary>
        private string _currentIndicatorName = "MACD";

        public string CurrentIndicatorName
        {
            get { return _currentIndicatorName; }
            set
            {
                if (_currentIndicatorName != value)
                {
                    _currentIndicatorName = value;
                    // The host key is the base value plus the name's position in IndicatorList; an
                    // unknown name gets position 0, the same as the first entry.
                    DrawingToolHostType = DrawingTool.EHostType.ECandleTechnicalIndex + GetIndictorListIndex(_currentIndicatorName);
                    // A key already in the table, including one held by this canvas, is stepped by
                    // the list length, e.g. with 10 indicators KDJ at index 1 tries base+1, then
                    // base+11, then base+21.
                    while (DrawingTool.DrawingToolEngine.GetInstance().HostObjectList.ContainsKey(DrawingToolHostType))
                    {
                        DrawingToolHostType += (int) IndicatorList.Count;
                    }
                    var item = new KeyValuePair<DrawingTool.EHostType, FrameworkElement>();
                    bool find = false;
                    // Looks up the entry whose value is this very instance; if the canvas was
                    // never registered, nothing is re-keyed or added.
                    foreach (var kv in DrawingTool.DrawingToolEngine.GetInstance().HostObjectList)
                    {
                        if (kv.Value is IndicatorCanvas && kv.Value == this)
                        {
                            item = kv;
                            find = true;
                            break;
                        }
                    }
                    if (find)
                    {
                        // Removing the old key before adding the new one keeps a single entry for
                        // this canvas.
                        DrawingTool.DrawingToolEngine.GetInstance().HostObjectList.Remove(item.Key);
                        DrawingTool.DrawingToolEngine.GetInstance().HostObjectList.Add(DrawingToolHostType, this);
                    }
                }
            }
        }


        /// <summary>
        /// Returns 0 when the name is missing, so an unknown name shares the first indicator's
        /// slot.
        /// </summary>
        private int GetIndictorListIndex(string text)
        {
            for (int i = 0; i < IndicatorList.Count; i++)
            {
                if (text == IndicatorList[i])
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Candle lists are ignored here; indicator data comes only through GotBarCollection.
        /// </summary>
        public override void GotPriceList(CandleList list)
        {

        }

        public override void GotBarCollection(IBarCollection barCollection)
        {
            base.GotBarCollection(barCollection);
            // The info box and the drawing objects are UI elements, so reselection runs on the UI
            // thread. Selecting the current name again recomputes the indicator on the new bars.
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                OnHorizontalMenuSelected(CurrentIndicatorName);
                InvalidateVisual();
            });
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            InitLayout();
            // A zero-sized canvas draws nothing at all, not even the background.
            if (TotalWidth <=0 || TotalHeight <= 0)
            {
                return;
            }
            DrawBackground(dc);
            DrawGrid(dc, 0, 0, TotalWidth, TotalHeight, MaxPriceLines);
            if (RelatedSecurity != null && BarCollection != null)
            {
                if (!InitDrawRegion())
                {
                    return;
                }

                // The sentinels let the first series value replace them, and the later checks
                // detect that no value was found.
                Highest = double.MinValue;
                Lowest = Double.MaxValue;

                foreach (var kv in DrawingObjects)
                {
                    var dobj = kv.Value;
                    var h = MathUtil.GetHighest(dobj.Vals, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount, BarCollection.Count);
                    if (h > Highest)
                    {
                        Highest = h;
                    }
                    var l = MathUtil.GetLowest(dobj.Vals, DrawItemStartIndex, DrawItemStartIndex + DrawItemCount, BarCollection.Count);
                    if (l < Lowest)
                    {
                        Lowest = l;
                    }

                    // For zero-based bars Highest is raised to at least the size of Lowest, e.g.
                    // Lowest -5 and Highest 3 give Highest 5.
                    if (dobj.Type == DrawingObjectType.ZeroVLines)
                    {
                        if (Highest < -Lowest)
                        {
                            Highest = -Lowest;
                        }
                    }
                }
                // With no drawing objects, or no values in the window, the range falls back to 0.
                if (Highest == double.MinValue)
                {
                    Highest = 0;
                }
                if (Lowest == Double.MaxValue)
                {
                    Lowest = 0;
                }

                DrawChart(dc);
                DrawCoordinate();
            }
        }

        private void DrawCoordinate()
        {
            SetCoordinateList(2);
            // Old labels are cleared first so repeated renders don't stack them.
            LeftLayout.Children.Clear();
            // Draws MaxPriceLines+2 labels at steps of ActualHeight/(MaxPriceLines+1); with 3
            // lines and height h, labels sit at 0, h/4, h/2, 3h/4 and h.
            for (int i = 0; i < MaxPriceLines + 2; i++)
            {
                TextBlock textBlock = new TextBlock
                {
                    Margin = new Thickness(1),
                    FontSize = 12,
                    Foreground = CoreResource.FindRsource("QuoteValueBrush") as Brush,
                    Text = "0",
                    SnapsToDevicePixels = true
                };

                textBlock.Text = CoordinateList[i];
                LeftLayout.Children.Add(textBlock);
                Canvas.SetRight(textBlock, 1);
                double y = (i) * (ActualHeight / ((MaxPriceLines) + 1));
                Canvas.SetTop(textBlock, y);
            }
        }

        public void OnHorizontalMenuSelected(string text)
        {
            // Needs IndicatorInfoBox to be set. The drawing objects registered under the info
            // box's current keys are removed first, so the previous indicator's series don't
            // linger.
            if (!QuoteUtil.NullOrInvalid(BarCollection))
            {
                string[] keys = IndicatorInfoBox.GetCurrentKeys();
                RemoveObjectById(keys);
                IndicatorInfoBox.Clear();
                SetIndicator(text);
                InvalidateVisual();
            }
        }

        public Type GetCurrentIndicatorType()
        {
            return IndicatorLoader.Instance().GetIndicatorType(CurrentIndicatorName);
        }

        private void SetIndicator(string name)
        {
            // Goes through the property setter, which may re-key this canvas in the host table.
            CurrentIndicatorName = name;
            Dictionary<string, int> paramsDict = null;
            // 先获取原始参数.
            var indicatorConfig = IndicatorConfiguration.Instance().GetConfig(CurrentIndicatorName);
            // Without a saved config, the indicator keeps its own default parameters.
            if (indicatorConfig != null)
            {
                paramsDict = new Dictionary<string, int>();
                indicatorConfig.IndicatorValue.ForEach(paramConfig => { paramsDict[paramConfig.ParamKey] = paramConfig.ParamValue; });
            }

            var type = GetCurrentIndicatorType();
            // An unknown name returns here, leaving the info box empty and no series drawn.
            if (type == null) return;
            var pls = type.GetProperties();
            // The bar collection is the single constructor argument handed to the loader.
            var para = new object[] { BarCollection };
            CurrentIndicator = IndicatorLoader.Instance().CreateIndicator(CurrentIndicatorName, para);
            
            if (CurrentIndicator == null) { return; }

            if (paramsDict != null)
            {
                foreach (var item in pls)
                {
                    var attr = Attribute.GetCustomAttribute(item, typeof(IndicatorParam), false);
                    if (attr != null)
                    {
                        var param = attr as IndicatorParam;
                        if (param != null)
                        {
                            var paramKey = item.Name;
                            // Matches saved values to properties by name; a parameter with no
                            // saved value keeps its default. The value is passed as a boxed int,
                            // so the setter must take an int.
                            if (paramsDict.ContainsKey(paramKey))
                            {
                                var setMethod = item.GetSetMethod();
                                setMethod.Invoke(CurrentIndicator, new object[] { paramsDict[paramKey] });
                            }
                        }
                    }
                }
            }

            // Runs after the parameters are applied, so the outputs reflect the saved values.
            CurrentIndicator.Caculate();
            var flag = false;


            // 设置infobox
            var customAttributes = Attribute.GetCustomAttributes(type, false);
            foreach (var attribute in customAttributes)
            {
                var attr = attribute as IndicatorAttribute;
                if (attr != null)
                {
                    var sb = new System.Text.StringBuilder();
                    sb.Append(attr.Name);
                    // Builds a header such as "ABC(5,10)": the parameter values are appended each
                    // with a trailing comma, and the last comma is removed. Values follow the
                    // property order in the dictionary.
                    var indicatorParams = GetCurrentIndicatorParams();
                    if (indicatorParams.Count > 0)
                    {
                        sb.Append("(");
                        foreach (var value in indicatorParams.Values)
                        {
                            sb.Append(value);
                            sb.Append(",");
                        }
                        sb.Remove(sb.Length - 1, 1);
                        sb.Append(")");
                    }
                    IndicatorInfoBox.SetHeader(sb.ToString());
                    // If several IndicatorAttribute instances are present, each one overwrites the
                    // header and the last one wins.
                    flag = true;
                }
            }

            if (!flag)
            {
                IndicatorInfoBox.SetHeader("Unknown Indicator");
            }

            foreach (var pl in pls)
            {
                var attr = Attribute.GetCustomAttribute(pl, typeof(IndicatorOut), false);
                if (attr != null)
                {
                    var param = attr as IndicatorOut;
                    if (param != null)
                    {
                        var line = pl.GetGetMethod();
                        var ii = line.Invoke(CurrentIndicator, null);

                        var series = ii as ISeries;
                        if (series != null)
                        {
                            // Each series gets the same Identify as its info-box entry and its
                            // drawing object; SetInfoBox later pairs them by that id.
                            IndicatorInfoBox.Add(param.Identify, param.DrawingColor);
                            // ZeroVLines outputs are drawn as zero-based vertical lines. Every
                            // other shape is drawn as a line.
                            switch (param.Sharp)
                            {
                                case IndicatorSharp.ZeroVLines:
                                    AddDrawingObj(param.Identify, series.Data, param.DrawingColor, 1, DrawingObjectType.ZeroVLines);
                                    break;
                                default:
                                    AddDrawingObj(param.Identify, series.Data, param.DrawingColor, 1, DrawingObjectType.Line);
                                    break;
                            }                           
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the indicator type is unknown. Otherwise it reads each IndicatorParam
        /// property's current value from CurrentIndicator; the unboxing cast requires the property
        /// to be an int.
        /// </summary>
        public Dictionary<string, int> GetCurrentIndicatorParams()
        {
            var type = GetCurrentIndicatorType();
            if (type == null) return null;
            var pls = type.GetProperties();
            var dict = new Dictionary<string, int>();
            foreach (var pl in pls)
            {
                var attr = Attribute.GetCustomAttribute(pl, typeof(IndicatorParam), false);
                if (attr != null)
                {
                    var param = attr as IndicatorParam;
                    if (param != null)
                    {
                        var key = pl.Name;
                        var line = pl.GetGetMethod();
                        var ii = line.Invoke(CurrentIndicator, null);
                        dict[key] = (int)(ii);
                    }
                }
            }
            return dict;
        }

        #region 设置画布范围.

        /// <summary>
        /// Keeps a one-pixel margin at the top and bottom: the chart starts at y 1 and is
        /// TotalHeight-2 tall.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();
            ChartLeft = 0;
            ChartTop = 1;
            ChartHeight = TotalHeight - 2;
            ChartWidth = TotalWidth;
        }
        #endregion

        public override void Clear()
        {
            // The info box is cleared along with the base canvas content, so its entries don't
            // outlive their series.
            IndicatorInfoBox.Clear();
            base.Clear();
        }

        public void SetInfoBox(int index)
        {
            // Does nothing when there is no data or no series.
            if (QuoteUtil.NullOrInvalid(BarCollection) || BarCollection.Count == 0 || DrawingObjects.Count == 0)
            {
                return;
            }
            foreach (var kv in DrawingObjects)
            {
                var dobj = kv.Value;
                // Skips any series too short for the index. Values are rounded to 3 decimals in
                // the invariant culture, e.g. 12.34567 shows as "12.346".
                if (index >= 0 && index <= dobj.Vals.Length - 1)
                {
                    IndicatorInfoBox.SetText(dobj.Id, Math.Round((dobj.Vals[index]), 3, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
