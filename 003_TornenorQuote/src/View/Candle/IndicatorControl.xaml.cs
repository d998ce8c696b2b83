/*
 * Hosts an IndicatorCanvas together with its info box and left label panel, and forwards security,
 * bar data, chart offsets and indicator selection to the canvas. The parameter handler reads the
 * current indicator's integer parameters, lets the user edit them in a dialog, saves them as that
 * indicator's configuration, and selects the indicator again so the saved values take effect.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.API;
using Tornenor.Indicator.Core;
using Tornenor.Quote.View.DrawingTool;

namespace Tornenor.Quote.View.Candle
{
    public partial class IndicatorControl : UserControl
    {
        /// <summary>
        /// The info box and label panel must be wired before any bar data arrives, since
        /// reselection and rendering use both. Three price lines give five axis labels.
        /// </summary>
        public IndicatorControl()
        {
            InitializeComponent();
            IndicatorCanvas.MaxPriceLines = 3;
            CanvasLeft.Width = IndicatorCanvas.LeftLayoutWidth;
            IndicatorCanvas.IndicatorInfoBox = IndicatorInfoBox;
            IndicatorCanvas.LeftLayout = LeftLayout;
        }

        public void SetSecurity(Base.Common.Security security)
        {
            IndicatorCanvas.RelatedSecurity = security;
        }

        public void GotPriceList(Base.Common.CandleList list)
        {
        }

        public void GotBarCollection(IBarCollection barCollection)
        {
            IndicatorCanvas.GotBarCollection(barCollection);
        }

        /// <summary>
        /// Changes only the name and host key; nothing is recomputed until OnHorizontalMenuSelected
        /// runs.
        /// </summary>
        public void SetIndicatorText(string text)
        {
            IndicatorCanvas.CurrentIndicatorName = text;
        }

        public void OnHorizontalMenuSelected(string text)
        {
            IndicatorCanvas.OnHorizontalMenuSelected(text);
        }

        public void Clear()
        {
            IndicatorCanvas.Clear();
        }

        public void SetChartOffset(double offset, bool isAbsolute = false)
        {
            IndicatorCanvas.SetChartOffset(offset, isAbsolute);
        }

        /// <summary>
        /// Subtracts the info box height from a y that includes it, then asks the canvas for the
        /// value at that position.
        /// </summary>
        public double GetIndictorY(double y)
        {
            var offset = y - IndicatorInfoBox.ActualHeight;
            return IndicatorCanvas.GetPriceY(offset);
        }

        private void OnModifyParam(object sender, RoutedEventArgs e)
        {
            var @params = IndicatorCanvas.GetCurrentIndicatorParams();
            if (@params != null)
            {
                // The values saved after OK are read back from the same dictionary that is passed
                // to the dialog.
                var window = new WindowParamSet(@params) { Owner = Application.Current.MainWindow };
                var result = window.ShowDialog();
                if (result.HasValue && result.Value)
                {

                    var paramConfigs = @params.Select(keyValuePair => new ParamConfig { ParamKey = keyValuePair.Key, ParamValue = keyValuePair.Value }).ToList();
                    var configuration = new IndicatorConfig {IndicatorKey = IndicatorCanvas.CurrentIndicatorName, IndicatorValue = paramConfigs};
                    IndicatorConfiguration.Instance().SaveConfig(configuration);
                    // Selecting the indicator again reloads the just-saved config and recomputes
                    // the series.
                    IndicatorCanvas.OnHorizontalMenuSelected(IndicatorCanvas.CurrentIndicatorName);
                }       
            }
            // Marks the event handled so it stops bubbling up the element tree.
            e.Handled = true;
        }

  
    }
}
