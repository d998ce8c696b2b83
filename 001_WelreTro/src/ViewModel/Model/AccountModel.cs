/*
 * Holds one trading account's name, number and display text as bindable properties, with each
 * setter raising PropertyChanged under its own property name on every assignment, whether or not
 * the value changed. SelectCommand takes its string argument and hands it to the MessageCenter
 * singleton as a ChangeTradeAccount message.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Input;
using Tornenor.Base;
using Tornenor.Base.Core;
using Tornenor.Base.Common;

namespace WelreTro.ViewModel.Model
{
    public class AccountModel : ViewModelBase
    {
        private string _accountName;

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                _accountName = value;
                RaisePropertyChanged("AccountName");
            }
        }
        private string _accountNum;

        public string AccountNum
        {
            get { return _accountNum; }
            set
            {
                _accountNum = value;
                RaisePropertyChanged("AccountNum");
            }
        }

        private string _accountShow;
        public string AccountShow
        {
            get { return _accountShow; }
            set
            {
                _accountShow = value;
                RaisePropertyChanged("AccountShow");
            }
        }

        public System.Windows.Input.ICommand SelectCommand
        {
            get
            { 
                // A new RelayCommand is built on every get. It forwards the command parameter, not
                // AccountNum, so whatever binds it must supply the account string.
                return new RelayCommand<string>((account) =>
                { 
                    MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ChangeTradeAccount, account)); 
                }); 
            }
        }
    }
}
