// Stands in for MahApps.Metro's MetroWindow: the program's exception window derives from it and
// uses nothing beyond a plain window.
using System.Windows;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// A window with the flat look: a thin accent border and no glass frame.
    /// </summary>
    public class MetroWindow : Window
    {
        public MetroWindow()
        {
            BorderThickness = new Thickness(1);
            BorderBrush = SystemColors.HighlightBrush;
        }
    }
}
