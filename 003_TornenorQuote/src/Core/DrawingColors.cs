namespace Tornenor.Quote.Core
{
    using System.Windows.Media;
    using System.Drawing;
    using Color = System.Windows.Media.Color;
    using GdiColor = System.Drawing.Color;
    using Pen = System.Windows.Media.Pen;
    using Brush = System.Windows.Media.Brush;
    using GdiBrush = System.Drawing.Brush;
    using GdiPen = System.Drawing.Pen;
    using System;

    /// <summary>
    /// Colors for drawing.
    /// </summary>
    public static class DrawingColors
    {
		/// <summary>
		/// The palette entries are shared static instances; every screen that changes one of them
		/// sees the change.
		/// </summary>
		public readonly static ColorArgs QuoteBackground = new ColorArgs() { Alpah = 255, R = 52, G = 52, B = 52, Thickness = 1 };
		public readonly static ColorArgs QuoteBorder = new ColorArgs() { Alpah = 255, R = 79, G = 79, B = 79, Thickness = 1 };
		public readonly static ColorArgs QuoteCandleDown = new ColorArgs() { Alpah = 255, R = 71, G = 194, B = 201, Thickness = 1 };
		public readonly static ColorArgs QuoteCandleUp = new ColorArgs() { Alpah = 255, R = 209, G = 84, B = 76, Thickness = 1 };
		public readonly static ColorArgs QuoteField = new ColorArgs() { Alpah = 255, R = 153, G = 153, B = 153, Thickness = 1 };
		public readonly static ColorArgs QuoteValue = new ColorArgs() { Alpah = 255, R = 255, G = 255, B = 255, Thickness = 1 };
		public readonly static ColorArgs QuoteValueGray = new ColorArgs() { Alpah = 255, R = 222, G = 222, B = 222, Thickness = 1 };
		public readonly static ColorArgs QuoteValueGreen = new ColorArgs() { Alpah = 255, R = 59, G = 234, B = 55, Thickness = 1 };
		public readonly static ColorArgs QuoteValueRed = new ColorArgs() { Alpah = 255, R = 255, G = 92, B = 92, Thickness = 1 };
		public readonly static ColorArgs QuoteValueYellow = new ColorArgs() { Alpah = 255, R = 255, G = 247, B = 19, Thickness = 1 };
		public readonly static ColorArgs QuoteValueBlue = new ColorArgs() { Alpah = 255, R = 39, G = 227, B = 255, Thickness = 1 };
		public readonly static ColorArgs QuoteIndicator1 = new ColorArgs() { Alpah = 255, R = 175, G = 175, B = 175, Thickness = 1 };
		public readonly static ColorArgs QuoteIndicator2 = new ColorArgs() { Alpah = 255, R = 235, G = 192, B = 5, Thickness = 1 };
		public readonly static ColorArgs QuoteIndicator3 = new ColorArgs() { Alpah = 255, R = 201, G = 83, B = 202, Thickness = 1 };
		public readonly static ColorArgs QuoteIndicator4 = new ColorArgs() { Alpah = 255, R = 0, G = 255, B = 0, Thickness = 1 };
		/// <summary>
		/// Alpha 64 of 255 gives about 25 % opacity.
		/// </summary>
		public readonly static ColorArgs QuoteTransparent = new ColorArgs() { Alpah = 64, R = 103, G = 103, B = 103, Thickness = 1 };
		public readonly static ColorArgs QuoteTimeLine = new ColorArgs() { Alpah = 255, R = 48, G = 184, B = 243, Thickness = 1 };
		public readonly static ColorArgs QuoteSelected = new ColorArgs() { Alpah = 255, R = 35, G = 35, B = 35, Thickness = 1 };
		public readonly static ColorArgs QuoteFloatingBg = new ColorArgs() { Alpah = 255, R = 66, G = 66, B = 66, Thickness = 1 };
		public readonly static ColorArgs QuoteButtonBg = new ColorArgs() { Alpah = 255, R = 80, G = 80, B = 80, Thickness = 1 };
		/// <summary>
		/// Alpha 1 leaves this line all but invisible while it is still drawn.
		/// </summary>
		public readonly static ColorArgs QuoteTransparentLine = new ColorArgs() { Alpah = 1, R = 66, G = 66, B = 66, Thickness = 1 };
		public readonly static ColorArgs TradeInput = new ColorArgs() { Alpah = 255, R = 80, G = 80, B = 80, Thickness = 1 };
		public readonly static ColorArgs TradeInputBg = new ColorArgs() { Alpah = 255, R = 255, G = 255, B = 255, Thickness = 1 };

        public const string IconArrowUp = "Resources/arrow_up.ico";
        public const string IconArrowDown = "Resources/arrow_down.ico";

        #region Colors by args
        /// <summary>
        /// Gets color by args.
        /// </summary>
        /// <param name="args">Color args.</param>
        /// <returns>Media color by args.</returns>
        public static Color GetColor(ColorArgs args)
        {
            // This is an unpremultiplied ARGB colour, byte for byte from the args.
            return Color.FromArgb(args.Alpah, args.R, args.G, args.B);
        }

        /// <summary>
        /// Gets the GDI color.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>GDI color by args.</returns>
        public static GdiColor GetGdiColor(ColorArgs args)
        {
            return GdiColor.FromArgb(args.Alpah, args.R, args.G, args.B);
        }

        /// <summary>
        /// Gets color by brush.
        /// </summary>
        /// <param name="brush">A solid color brush. </param>
        /// <returns>Media color by brush.</returns>
        public static Color GetColor(SolidColorBrush brush)
        {
            // A fresh Color is built from the brush's channels, so the brush's opacity setting is
            // not part of the result.
            var color = brush.Color;
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Gets the GDI color by brush.
        /// </summary>
        /// <param name="brush">The brush.</param>
        /// <returns>GDI color by brush.</returns>
        public static GdiColor GetGdiColor(SolidColorBrush brush)
        {
            var color = brush.Color;
            return GdiColor.FromArgb(color.A, color.R, color.G, color.B);
        }
        #endregion

        #region Pens by args
        /// <summary>
        /// Gets pen by args.
        /// </summary>
        /// <param name="args">Color args.</param>
        /// <returns>Media Pen by args.</returns>
        public static Pen GetPen(ColorArgs args)
        {
            // A new, unfrozen pen and brush come back on every call; callers that cache them must
            // freeze or share them on their own.
            var pen = new Pen
                          {
                              Brush = new SolidColorBrush(Color.FromArgb(args.Alpah, args.R, args.G, args.B)),
                              Thickness = args.Thickness
                          };

            return pen;
        }

        /// <summary>
        /// Gets the GDI pen by args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>GDI pen by args.</returns>
        public static GdiPen GetGdiPen(ColorArgs args)
        {
            // GDI pens are unmanaged resources, and the caller owns and must dispose the returned
            // pen. Thickness is cast down to float.
            var pen = new GdiPen(GdiColor.FromArgb(args.Alpah, args.R, args.G, args.B), (float)args.Thickness);
            return pen;
        }
        #endregion

        #region Pens by args
        /// <summary>
        /// Gets pen by color.
        /// </summary>
        /// <param name="r">Red.</param>
        /// <param name="g">Green.</param>
        /// <param name="b">Blue.</param>
        /// <param name="thickness">Thickness of pen.</param>
        /// <param name="a">Alpha.</param>
        /// <returns>Media pen by color.</returns>
        public static Pen GetPen(byte r, byte g, byte b, double thickness, byte a = 255)
        {
            var pen = new Pen
                          {
                              Brush = new SolidColorBrush(Color.FromArgb(a, r, g, b)),
                              Thickness = thickness
                          };

            return pen;
        }
        #endregion

        #region Brushes by args
        /// <summary>
        /// Gets brush by args.
        /// </summary>
        /// <param name="args">Color args.</param>
        /// <returns>Media brush by args.</returns>
        public static Brush GetBrush(ColorArgs args)
        {
            var brush = new SolidColorBrush(Color.FromArgb(args.Alpah, args.R, args.G, args.B));

            return brush;
        }

        /// <summary>
        /// Gets the GDI brush by args.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>GDI Brush by args.</returns>
        public static GdiBrush GetGdiBrush(ColorArgs args)
        {
            // The caller owns the returned SolidBrush and must dispose it.
            var brush = new SolidBrush(GdiColor.FromArgb(args.Alpah, args.R, args.G, args.B));

            return brush;
        }

        /// <summary>
        /// Gets the GDI brush by args.
        /// </summary>
        /// <param name="brush">The color args.</param>
        /// <returns>
        /// GDI brush by args.
        /// </returns>
        public static GdiBrush GetGdiBrush(SolidColorBrush brush)
        {
            var color = brush.Color;
            var gdiBrush = new SolidBrush(GdiColor.FromArgb(color.A, color.R, color.G, color.B));

            return gdiBrush;
        }
        #endregion

        #region Brushes by args
        /// <summary>
        /// Gets brush by color.
        /// </summary>
        /// <param name="r">Red.</param>
        /// <param name="g">Green.</param>
        /// <param name="b">Blue.</param>
        /// <param name="a">Alpha.</param>
        /// <returns>Media brush by color.</returns>
        public static Brush GetBrush(byte r, byte g, byte b, byte a = 255)
        {
            var brush = new SolidColorBrush(Color.FromArgb(a, r, g, b));

            return brush;
        }

        /// <summary>
        /// Gets the brush by color string.
        /// </summary>
        /// <param name="strColor">Color string, #FFFFFFFF.</param>
        /// <returns>Brush.</returns>
        public static Brush GetBrush(string strColor)
        {
            string str = "";
            // An empty string throws here before any parsing.
            if (strColor[0] == '#')
            {
                str = strColor.Substring(1);
            }
            else
            {
                str = strColor;
            }

            // The hex text goes into a signed int, so an 8-digit value with alpha at 0x80 or above
            // turns negative. The shift and mask below still give the right bytes, e.g. "80FF0000"
            // gives A 128, R 255.
            int iColor = Convert.ToInt32(str, 16);
            // Only 8 digits carry alpha; with 6 digits alpha is 255. For "#3B5998", A 255, R 0x3B,
            // G 0x59, B 0x98. Other lengths are parsed as is, with alpha 255, so "FFF" gives R 0,
            // G 0x0F, B 0xFF.
            byte alpah = (str.Length == 8) ? Convert.ToByte(iColor >> 24 & 255) : (byte)255;
            byte red = Convert.ToByte(iColor >> 16 & 255);
            byte green = Convert.ToByte((iColor >> 8) & 255);
            byte blue = Convert.ToByte(iColor & 255);

            var brush = new SolidColorBrush(Color.FromArgb(alpah, red, green, blue));

            return brush;
        }
        #endregion
    }
}
