/*
 * Drives the tray icon. It builds a window title from a base name chosen by application type plus
 * the status bar's current user status, and keeps that title current by listening to the status
 * bar's property changes. Tray actions are not handled here: each one is turned into a message
 * posted to the shared message center, which does the actual showing, closing or navigating.
 */
using System.Timers;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Base.Properties;
using WelreTro.ViewModel.Base;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// NotifyIcon
    /// </summary>
    [LifeCycle(LifeCycleType.ApplicationScope)]
    public class NotifyIconViewModel : ViewModelBase
    {
        /// <summary>
        /// Title info
        /// </summary>
        private string _appTitle;

        /// <summary>
        /// Base title
        /// </summary>
        private readonly string _baseTitle;

        /// <summary>
        /// Title info
        /// </summary>
        public string AppTitle
        {
            get => _appTitle;
            set
            {
                _appTitle = value;
                // Notifies bindings so that any view showing the title refreshes after each
                // rebuild.
                RaisePropertyChanged(nameof(AppTitle));
            }
        }

        /// <summary>
        /// NotifyIcon constructor
        /// </summary>
        public NotifyIconViewModel()
        {
            switch (Settings.Default.AppType)
            {
                case AppType.WindowsStore:
                    _baseTitle = "NEWFUTU";
                    break;
                case AppType.WindowsPhone:
                    _baseTitle = "TMC Vertical";
                    break;
                // For any other application type the base title stays null, which interpolation
                // renders as empty, so the title becomes " - " followed by the status.
                default:
                    break;
            }
            AppTitle = $"{_baseTitle} - {ViewModelLocator.StatusBarStatic.UserCurrentStatus}";
            // Only a UserCurrentStatus change rebuilds the title; changes to the status bar's
            // other properties are ignored.
            ViewModelLocator.StatusBarStatic.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName.Equals("UserCurrentStatus"))
                {
                    AppTitle = $"{_baseTitle} - {ViewModelLocator.StatusBarStatic.UserCurrentStatus}";
                }
            };
        }

        /// <summary>
        /// ShowWindow command
        /// </summary>
        public ICommand ShowWindowCommand => new RelayCommand(() =>
        {
            // Each read of this property builds a new RelayCommand. Its action only posts a
            // ShowMainWindow message with no payload.
            Tornenor.Base.Core.MessageCenter.Instance().GotMessage(
                   CtrlMessage.CreateMessage(MessageType.ShowMainWindow, null));
        });

        /// <summary>
        /// HideWindow command
        /// </summary>
        public ICommand HideWindowCommand => new RelayCommand(() =>
        {
        });

        /// <summary>
        /// Exit Application
        /// </summary>
        public ICommand ExitApplicationCommand => new RelayCommand(() =>
        {
            // Posts Close instead of shutting down directly, so whatever handles that message
            // decides how the application exits.
            Tornenor.Base.Core.MessageCenter.Instance().GotMessage(
                   CtrlMessage.CreateMessage(MessageType.Close, null));
        });

        public ICommand NavigateToAbout => new RelayCommand(() =>
        {
            // Follows the same pattern, posting a ForwardAbout message with a null payload.
            Tornenor.Base.Core.MessageCenter.Instance().GotMessage(
                   CtrlMessage.CreateMessage(MessageType.ForwardAbout,null));
        });
    }
}
