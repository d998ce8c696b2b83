/*
 * Metro-styled window that shows error text; SetMessage can be called from any thread because it
 * posts the text box update to the UI dispatcher.
 */
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Controls;

namespace WelreTro
{
    /// <summary>
    ///     ExceptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExceptionWindow : MetroWindow
    {
        public ExceptionWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string message)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(delegate { ExceptionBox.Text = message; });
        }
    }
}
