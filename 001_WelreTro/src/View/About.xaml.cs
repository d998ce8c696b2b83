/*
 * Shows the About window, which closes itself when Escape is pressed.
 */
using Tornenor.Expression.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace WelreTro.View
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : FXWindow
    {
        public About()
        {
            InitializeComponent();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                this.Close();
            }
            // The base handler still runs after the window closes, so the window's other key
            // handling is kept.
            base.OnKeyDown(e);
        }
    }
}
