/*
 * A site settings window built around a data grid of sites. When its context menu opens, the first
 * or third item is enabled depending on whether the selected row reports being connected.
 * Double-clicking a row hands the selected item to the Connect command of the window's view model,
 * and Escape closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.Common;
using Tornenor.Expression.Controls;

using WelreTro.ViewModel;

namespace WelreTro.View.Status
{
    /// <summary>
    /// Interaction logic for SiteSet.xaml
    /// </summary>
    public partial class SiteSet : FXWindow
    {
        public SiteSet()
        {
            InitializeComponent();

            // The window opens with no row selected, so the menu is left unchanged until the user
            // picks a row.
            SiteSetDataGrid.SelectedIndex = -1;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var menu = (ContextMenu)SiteSetDataGrid.Resources["SiteSetMenu"];
            var temp = SiteSetDataGrid.SelectedItem;
            // With no selection the menu items keep whatever enabled state they had last.
            if (temp == null)
            {
                return;
            }
            // The row type is read by reflection, so rows must expose a bool IsConnected property or
            // this throws.
            var val = (bool) temp.GetType().GetProperty("IsConnected").GetValue(temp, null);
            // For a connected row, item 0 is disabled and item 2 enabled, and a disconnected row
            // gets the reverse; item 1 is never touched.
            if (val)
            {
                ((MenuItem)menu.Items[0]).IsEnabled = false;
                ((MenuItem)menu.Items[2]).IsEnabled = true;
            }
            else
            {
                ((MenuItem)menu.Items[0]).IsEnabled = true;
                ((MenuItem)menu.Items[2]).IsEnabled = false;
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                this.Close();
            }
            base.OnKeyDown(e);
        }

        private void DataGridItem_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // If the DataContext is not a CommSetViewModel, the double-click does nothing.
                CommSetViewModel viewModel = this.DataContext as CommSetViewModel;
                viewModel?.Connect.Execute(SiteSetDataGrid.SelectedItem);
            }
        }
    }
}
