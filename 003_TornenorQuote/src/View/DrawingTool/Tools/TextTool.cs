using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tornenor.Quote.View.DrawingTool.Tools
{
    /// <summary>
    /// 文字: a text written at the start anchor, whose top-left corner is the anchor. The text is
    /// edited in the pen dialog.
    /// </summary>
    class TextTool : BaseTool
    {
        private Point _point1;
        private Rect _rect;

        public TextTool()
        {
            this.ToolName = "文字";
            Text = "文字";
        }

        public string Text { get; set; }

        public override void OnDraw(DrawingContext dc, Canvas canvas)
        {
            _point1 = DrawingToolEngine.GetInstance().GetPointFromValue(this.HostType, this.StartPointTime, this.StartPointNumValue);
            // The font grows with the pen: thickness 1 gives 12, each step adds 2.
            FormattedText formattedText = new FormattedText(
                      Text,
                      CultureInfo.CurrentCulture,
                      FlowDirection.LeftToRight,
                      new Typeface(SystemFonts.CaptionFontFamily.ToString()),
                      10 + 2 * this.PenThickness,
                      ColorPen.Brush);
            dc.DrawText(formattedText, _point1);
            _rect = new Rect(_point1.X, _point1.Y, formattedText.Width, formattedText.Height);
            if (this.IsFocused)
            {
                dc.DrawRectangle(null, new Pen(this.FocusedBlockBrush, 1) { DashStyle = DashStyles.Dash }, _rect);
            }
        }

        public override bool IsInTool(Point pos)
        {
            return _rect.Contains(pos);
        }

        /// <summary>
        /// The text has no handle; it is only moved.
        /// </summary>
        public override bool IsInToolControlPoint(Point pos)
        {
            return false;
        }

        /// <summary>
        /// The text goes into field 7 escaped, so it never holds the '+' and ',' separators.
        /// </summary>
        public override string Save()
        {
            string saveString = string.Format("{0}+{1}+{2}+{3}+{4}+{5}+{6}+{7}", ToolType, HostType, Code, StartPointTime, StartPointNumValue, EndPointTime, EndPointNumValue, Uri.EscapeDataString(Text));
            saveString += string.Format("+{0}+{1}+{2}", this.PenColor, this.PenThickness, this.PenDashArray);
            return saveString;
        }

        public override void DeSave(string saveString)
        {
            string[] strParams = saveString.Split('+');
            this.HostType = DrawingToolEngine.GetInstance().GetHostType(strParams[1]);
            this.Code = strParams[2];
            this.ToolType = EDrawingToolType.EText;
            this.StartPointTime = long.Parse(strParams[3]);
            this.StartPointNumValue = double.Parse(strParams[4]);
            this.EndPointTime = long.Parse(strParams[5]);
            this.EndPointNumValue = double.Parse(strParams[6]);
            this.Text = Uri.UnescapeDataString(strParams[7]);
            this.PenColor = strParams[8];
            this.PenThickness = double.Parse(strParams[9]);
            this.PenDashArray = strParams[10];

            this.SetPen(this.PenColor, this.PenThickness, this.PenDashArray);
        }
    }
}
