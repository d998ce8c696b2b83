/*
 * Code-behind for the TopButton XAML control; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace WelreTro.View.Menu
{
    /// <summary>
    /// TopButton.xaml 的交互逻辑
    /// </summary>
    public partial class TopButton
    {
        public TopButton()
        {
            InitializeComponent();
        }
    }
}
