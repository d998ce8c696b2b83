using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Tornenor.Quote.Core;

namespace Tornenor.Quote.View.Candle
{
    /// <summary>
    /// 横向信息栏: a header followed by one "id:value" entry per series, each in its series colour.
    /// The ids are those of the drawing objects shown in the pane.
    /// </summary>
    public class HorizontalInfoBox : UserControl
    {
        private readonly WrapPanel _panel;
        private readonly TextBlock _header;
        private readonly Dictionary<string, TextBlock> _items = new Dictionary<string, TextBlock>();
        private readonly List<string> _keys = new List<string>();

        public HorizontalInfoBox()
        {
            _header = new TextBlock
            {
                Margin = new Thickness(4, 1, 8, 1),
                FontSize = 12,
                Foreground = DrawingColors.GetBrush(DrawingColors.QuoteField)
            };
            _panel = new WrapPanel();
            _panel.Children.Add(_header);
            Content = _panel;
        }

        public void SetHeader(string header)
        {
            _header.Text = header;
        }

        /// <summary>
        /// Adds an entry that shows only its id until SetText gives it a value; an id already
        /// present keeps its place and takes the new colour.
        /// </summary>
        public void Add(string id, Color color)
        {
            TextBlock text;
            if (!_items.TryGetValue(id, out text))
            {
                text = new TextBlock { Margin = new Thickness(0, 1, 8, 1), FontSize = 12, Text = id + ":" };
                _items.Add(id, text);
                _keys.Add(id);
                _panel.Children.Add(text);
            }
            text.Foreground = new SolidColorBrush(color);
        }

        public void SetText(string id, string text)
        {
            TextBlock block;
            if (_items.TryGetValue(id, out block))
            {
                block.Text = id + ":" + text;
            }
        }

        /// <summary>
        /// The ids in the order they were added.
        /// </summary>
        public string[] GetCurrentKeys()
        {
            return _keys.ToArray();
        }

        /// <summary>
        /// Removes every entry and the header text.
        /// </summary>
        public void Clear()
        {
            foreach (var block in _items.Values)
            {
                _panel.Children.Remove(block);
            }
            _items.Clear();
            _keys.Clear();
            _header.Text = "";
        }
    }
}
