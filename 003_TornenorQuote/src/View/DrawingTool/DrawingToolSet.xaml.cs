using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.Window;
using Tornenor.Quote.View.DrawingTool.Tools;

namespace Tornenor.Quote.View.DrawingTool
{
    /// <summary>
    /// 画线设置: colour, thickness and dash of the current tool's pen, and the words of a text
    /// tool. OK hands the pen to the engine, which restyles the current tool and keeps the pen
    /// for the next tools.
    /// </summary>
    public partial class DrawingToolSet : ToolWindow
    {
        private string _penColor;

        public DrawingToolSet()
        {
            InitializeComponent();
            foreach (var radio in ColorPanel.Children.OfType<RadioButton>())
            {
                radio.Checked += (sender, e) => _penColor = (string)((RadioButton)sender).Tag;
            }
        }

        /// <summary>
        /// Shows the given pen; a colour, thickness or dash that the lists do not hold is kept
        /// unless another one is chosen.
        /// </summary>
        public void SetPenInfo(string penColor, double penThickness, string penDashArray, string toolName)
        {
            Title = toolName;
            _penColor = penColor;
            foreach (var radio in ColorPanel.Children.OfType<RadioButton>())
            {
                radio.IsChecked = string.Equals((string)radio.Tag, penColor, StringComparison.OrdinalIgnoreCase);
            }

            var thickness = penThickness.ToString(CultureInfo.InvariantCulture);
            var thicknessItem = ThicknessComboBox.Items.OfType<ComboBoxItem>().FirstOrDefault(i => (string)i.Content == thickness);
            if (thicknessItem == null)
            {
                thicknessItem = new ComboBoxItem { Content = thickness };
                ThicknessComboBox.Items.Add(thicknessItem);
            }
            ThicknessComboBox.SelectedItem = thicknessItem;

            var dash = penDashArray ?? "";
            var dashItem = DashComboBox.Items.OfType<ComboBoxItem>().FirstOrDefault(i => (string)i.Tag == dash);
            if (dashItem == null)
            {
                dashItem = new ComboBoxItem { Content = dash, Tag = dash };
                DashComboBox.Items.Add(dashItem);
            }
            DashComboBox.SelectedItem = dashItem;

            var textTool = DrawingToolEngine.GetInstance().CurTool as TextTool;
            if (textTool != null)
            {
                TextLabel.Visibility = Visibility.Visible;
                TextInput.Visibility = Visibility.Visible;
                TextInput.Text = textTool.Text;
            }
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            var engine = DrawingToolEngine.GetInstance();
            var textTool = engine.CurTool as TextTool;
            if (textTool != null && !string.IsNullOrEmpty(TextInput.Text))
            {
                textTool.Text = TextInput.Text;
            }
            var thickness = double.Parse((string)((ComboBoxItem)ThicknessComboBox.SelectedItem).Content, CultureInfo.InvariantCulture);
            var dash = (string)((ComboBoxItem)DashComboBox.SelectedItem).Tag;
            engine.SetPen(_penColor, thickness, dash);
            DialogResult = true;
        }
    }
}
