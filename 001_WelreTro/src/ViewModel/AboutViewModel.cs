/*
 * Builds the About view's version label from the running assembly's version and, when the bound
 * mouse event reports a triple click, opens a modal debug window owned by the main window.
 */
using System.Windows;
using System.Windows.Input;
using WelreTro.View.Status;

namespace WelreTro.ViewModel
{
    using System;
    using System.Reflection;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// </summary>
    public class AboutViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private string _version;

        public string Version
        {
            get { return this._version; }
            set { this._version = value; }
        }

        public AboutViewModel()
        {
            this.Version = "Version:" + Assembly.GetExecutingAssembly().GetName().Version;
        }

        #region Command

        public ICommand ShowDebug
        {
            get
            {
                return new RelayCommand<MouseButtonEventArgs>(e =>
                    {
                        // Opens the window only when ClickCount is exactly 3, so single, double or
                        // fourth clicks do nothing.
                        if (e.ClickCount == 3)
                        {
                            Debug debugWindow = new Debug();
                            debugWindow.Owner = Application.Current.MainWindow;
                            debugWindow.ShowDialog();
                        }
                    }); 
            }
        }

        #endregion

    }
}
