/*
 * Attribute describing one drawable output of an indicator: identifier, header, colour and shape.
 */
using System;
using System.Windows.Media;

namespace Tornenor.Indicator.Core
{
    public class IndicatorOut : Attribute
    {
        public string Identify { get; private set; }
        public string Header { get; private set; }
        public Color DrawingColor { get; private set; }
        public IndicatorSharp Sharp { get; private set; }

        public IndicatorOut(string identify, string header, string color,
            IndicatorSharp sharp = IndicatorSharp.Line)
        {
            Identify = identify;
            Header = header;
            // ConvertFromString parses strings such as "#FFAFAFAF" as ARGB hex; a null result
            // falls back to Tomato.
            var tmp = ColorConverter.ConvertFromString(color);
            if (tmp != null)
            {
                DrawingColor = (Color) tmp;
            }
            else
            {
                DrawingColor = Colors.Tomato;
            }

            Sharp = sharp;
        }
    }
}
