/*
 * Holds the symbol shown in the top menu and builds commands that send messages onward; StockCode
 * is read when a command runs, not when it is built.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Base.Common;
using Tornenor.Base.Core;

namespace WelreTro.ViewModel
{
    /// <summary>
    /// 顶部菜单的数据：当前行情界面所显示的证券代码
    /// </summary>
    public class TopMenuViewModel : ViewModelBase
    {
        private string _stockCode;

        public string StockCode
        {
            get
            {
                return _stockCode;
            }
            set
            {
                _stockCode = value;
                RaisePropertyChanged("StockCode");
            }
        }

        /// <summary>
        /// 把参数给出的行情消息连同当前代码发给行情界面
        /// </summary>
        public ICommand ShowQuoteView
        {
            get
            {
                // The command parameter picks the message type. The symbol is StockCode at run
                // time, possibly null, and the message goes through Messenger.Default.
                return new RelayCommand<MessageType>(type => Messenger.Default.Send(CtrlMessage.CreateMessage(type, new SymbolField { Symbol = StockCode })));
            }
        }

        /// <summary>
        /// 切换到股票列表
        /// </summary>
        public ICommand ShowShareList
        {
            get
            {
                // Unlike ShowQuoteView, this command goes through MessageCenter and carries no
                // payload.
                return new RelayCommand(() => MessageCenter.Instance().GotMessage(CtrlMessage.CreateMessage(MessageType.ForwardSecurity, null)));
            }
        }
    }
}
