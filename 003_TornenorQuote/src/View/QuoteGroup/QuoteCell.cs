/*
 * Represents one cell of a quote grid and draws it into a DrawingContext according to its column:
 * symbol, name with an optional marker tag, or a right-aligned value string. A Value change raises
 * a background flag that also needs IsAutoPush before the highlight is painted; ResetCell clears
 * both flags. Draw must run for a Quote_Name cell before IsInMarkedPos or GetMarkedText can report
 * a marker, because only Draw fills MarkedInfo and MarkedRect.
 */
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Controls;
using Tornenor.Base.Common;
using Tornenor.Quote.Core;
using Tornenor.Base.Core;

namespace Tornenor.Quote.View.QuoteGroup
{
    public class QuoteCell
    {
        /// <summary>
        /// Static, so Draw calls on every cell instance share one lock and run one at a time.
        /// </summary>
        private static readonly object DrawLocked = new object();
        Brush cellBgBrush = DrawingColors.GetBrush("#3B4C60");
        Typeface fontTypefaceName = new Typeface(new FontFamily("SimSun"), FontStyles.Normal, FontWeights.Regular, FontStretches.Normal);
        Typeface fontTypeface = new Typeface(new FontFamily("Arial"), FontStyles.Normal, FontWeights.SemiBold, FontStretches.Normal);
        /// <summary>
        /// Assigned only inside Draw for the name column, so it stays null for every other column.
        /// </summary>
        MarkedCodeInfo MarkedInfo = null;

        QuoteList QuoteList { get; set; }
        string ColumnName { get; set; }
        public Rect CellRect { get; set; }
        /// <summary>
        /// Marker text bounds in the same coordinates as CellRect, recomputed on each Draw that
        /// finds a marker.
        /// </summary>
        Rect MarkedRect { get; set; }
        public Security Security { get; set; }
        public string ValueStr { set; get; }
        decimal? _value = null;
        /// <summary>
        /// 值
        /// </summary>
        public decimal? Value
        {
            get { return _value; }
            set
            {
                // Only a real change flags the background; assigning the current value again,
                // including null over null, leaves IsBgChanged as it was.
                if (_value != value)
                {
                    _value = value;
                    IsBgChanged = true;
                }
            }
        }
        public bool IsAutoPush { get; set; }
        bool IsBgChanged { get; set; }
        public System.Windows.Media.Brush FontBrush { get; set; }

        public QuoteCell(QuoteList quoteList, string colname, Security security)
        {
            this.QuoteList = quoteList;
            ColumnName = colname;
            Security = security;
            IsBgChanged = false;
            IsAutoPush = false;
            ValueStr = "--";
            FontBrush = CoreResource.FindRsource("QuoteValueBrush") as Brush;
        }

        /// <summary>
        /// Uses the same three columns and flag pair that Draw checks before painting cellBgBrush,
        /// so it predicts whether the next Draw highlights this cell.
        /// </summary>
        public bool HasCellColorChange()
        {
            if (ColumnName == "Quote_New" || ColumnName == "Quote_Increase" || ColumnName == "Quote_Current")
            {
                if (IsBgChanged && IsAutoPush)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// After this, no highlight is drawn until Value changes again and IsAutoPush is set.
        /// </summary>
        public void ResetCell()
        {
            IsBgChanged = false;
            IsAutoPush = false;
        }

        /// <summary>
        /// Inclusive on all four edges, and only for type 0 markers; the rectangle comes from the
        /// most recent Draw.
        /// </summary>
        public bool IsInMarkedPos(Point pos)
        {
            if (MarkedInfo != null && MarkedInfo.MarkedType == 0)
            {
                if (pos.X >= MarkedRect.X)
                {
                    if (pos.X <= MarkedRect.X + MarkedRect.Width)
                    {
                        if (pos.Y >= MarkedRect.Y)
                        {
                            if (pos.Y <= MarkedRect.Y + MarkedRect.Height)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public string GetMarkedText()
        {
            // A type 0 marker is drawn as "T", so its content is returned here rather than shown
            // in the cell.
            if (MarkedInfo != null && MarkedInfo.MarkedType == 0)
            {
                return MarkedInfo.MarkedContent;
            }

            return "";
        }

        public void Draw(DrawingContext dc) 
        {
            lock (DrawLocked)
            {
            // The background is painted before any text, so the text lands on top of the
            // highlight.
            if (ColumnName == "Quote_New" || ColumnName == "Quote_Increase" || ColumnName == "Quote_Current")
            {
                if (IsBgChanged && IsAutoPush)
                {
                    dc.DrawRectangle(cellBgBrush, null, CellRect);
                }
            }

            if (ColumnName == "Quote_Symbol")
            {
                string text = Security.Code;
                FormattedText codetext = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, fontTypeface, 15, DrawingColors.GetBrush(DrawingColors.QuoteValueBlue));
                // Left-aligned and vertically centred: a 24-high cell with 18-high text gives a
                // top offset of 3.
                dc.DrawText(codetext, new Point(CellRect.X, CellRect.Y + ((CellRect.Height - codetext.Height) / 2)));
            }
            else if (ColumnName == "Quote_Name")
            {
                // Blue when the code is in the portfolio and the list is not StockETFExchange;
                // yellow otherwise.
                Brush labelbrush = DrawingColors.GetBrush(PortfolioManager.Instance().CheckPortfolio(Security.Code) && QuoteList.MarketType != MarketType.StockETFExchange ? DrawingColors.QuoteValueBlue : DrawingColors.QuoteValueYellow);

                string text = Security.StockName;
                FormattedText nametext = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, fontTypefaceName, 16, labelbrush);
                dc.DrawText(nametext, new Point(CellRect.X, CellRect.Y + ((CellRect.Height - nametext.Height) / 2)));

                // Fetched again on every draw; when it comes back null, MarkedRect keeps its old
                // value, but IsInMarkedPos tests MarkedInfo first.
                MarkedInfo = PortfolioManager.Instance().GetMarkedCodeInfo(Security.Code);
                if (MarkedInfo != null)
                {
                    FormattedText markedText = new FormattedText(MarkedInfo.MarkedType == 0 ? "T" : MarkedInfo.MarkedContent, 
                        CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.IconFontFamily.ToString()), 12, PortfolioManager.Instance().GetMarkedBrush(MarkedInfo.MarkedType));
                    // Starts 2 units past the end of the name text and shares the name's top edge.
                    MarkedRect = new Rect(CellRect.X + nametext.Width + 2, CellRect.Y + ((CellRect.Height - nametext.Height) / 2), markedText.Width, markedText.Height);
                    dc.DrawText(markedText, MarkedRect.Location);
                }
            }
            else
            {
                FormattedText text = new FormattedText(ValueStr, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, fontTypeface, 15, FontBrush);
                // Right-aligned: with X=100, Width=80 and text width 30, drawing starts at x=150.
                dc.DrawText(text, new Point(CellRect.X + CellRect.Width - text.Width, CellRect.Y + ((CellRect.Height - text.Height) / 2)));
            }
            }
        }
    }
}
