using System.Windows.Controls;

namespace WelreTro
{
    /// <summary>
    /// Interaction logic for CustomSplashScreen.xaml
    /// </summary>
    public partial class CustomSplashScreen : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML, whose content is an empty grid.
        /// </summary>
        public CustomSplashScreen()
        {
            InitializeComponent();
        }
    }
}
