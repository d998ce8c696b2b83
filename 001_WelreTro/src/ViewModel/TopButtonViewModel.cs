/*
 * Supplies the top bar's navigation commands. Two of them open fixed web addresses in the system's
 * default handler through Process.Start with shell execution, and the third posts a CollapseTrade
 * message without a payload to MessageCenter. Each property read builds a new RelayCommand.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Tornenor.Base.Common;
using Tornenor.Base.Core;

namespace WelreTro.ViewModel
{
    public class TopButtonViewModel : ViewModelBase
    {
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TopButtonViewModel()
        {
        }

        #endregion

        public ICommand NavigateToInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    // Setting UseShellExecute to true lets the operating system choose the program
                    // that opens the address, instead of Process.Start trying to run the address
                    // as an executable.
                    var command = new Action(() => Process.Start(new ProcessStartInfo("http://www.trader.example/service/activities.html") { UseShellExecute = true }));
                    return new RelayCommand(command);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        public ICommand NavigateToWebsite
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    var command = new Action(() => Process.Start(new ProcessStartInfo("http://www.trader.example") { UseShellExecute = true }));
                    return new RelayCommand(command);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public ICommand NavigateToTrade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var command = new Action(() =>
                {
                    // The command only posts the message, and collapsing the trade area is left to
                    // its handler.
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.CollapseTrade, null));
                });

                return new RelayCommand(command);
            }
        }
    }
}
