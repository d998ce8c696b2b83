/*
 * Runs a modal dialog where the user picks a chart cycle type from a combo box and enters a
 * positive whole number for the cycle length. ShowCycleSet opens the dialog only when none is
 * already open, and Init seeds it from the static defaults and stores the symbol code. When the
 * user confirms with the OK button or Enter, the entry is validated and the dialog closes. It then
 * broadcasts a CycleSet message through the MVVM Light messenger, carrying the code, type index
 * and cycle joined into one string.
 */
namespace Tornenor.Quote.View.Candle
{
    using GalaSoft.MvvmLight.Messaging;

    using Tornenor.Base.Common;
    using Tornenor.Expression;
    using Tornenor.Expression.Controls;

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Automation.Peers;
    using System.Globalization;
    using System.Text.RegularExpressions;


    /// <summary>
    /// CycleSet.xaml 的交互逻辑
    /// </summary>
    public partial class CycleSet : FXWindow
    {
        /// <summary>
        /// Defaults that ShowCycleSet passes to Init; the type is used directly as the combo box
        /// index.
        /// </summary>
        public static Int16 CycleSetType = 0;
        public static Int32 CycleSetValue = 1;

        /// <summary>
        /// Symbol code stored by Init and put at the front of the message that OK sends.
        /// </summary>
        private String _code;

        public CycleSet()
        {
            this.InitializeComponent();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if ( e.Key == Key.Escape )
            {
                this.Close();
            }
            else if ( e.Key == Key.Return )
            {
                // Enter runs the same validation and send as the OK button; that handler does not
                // read its null sender or arguments.
                ButtonOK_OnClick(null, null);
            }
            base.OnKeyDown(e);
        }

        public static void ShowCycleSet( String code)
        {
            // If a CycleSet window is already open, a second call does nothing.
            int openCount = Application.Current.Windows.OfType<CycleSet>().Count();
            if ( openCount == 0) 
            {
                CycleSet set = new CycleSet();
                set.Owner = Application.Current.MainWindow;
                set.Init( CycleSetType, CycleSetValue, code);
                set.ShowDialog();
            }
        }

        /// <summary>
        /// 初始化窗体控件
        /// </summary>
        /// <param name="type">类型：0 日周期 1分钟周期</param>
        /// <param name="cycleValue">周期数值</param>
        /// <param name="code">代码</param>
        private void Init(Int16 type, Int32 cycleValue, String code)
        {
            this.TypeComboBox.SelectedIndex = type;
            // Invariant culture writes the default with plain digits, e.g. 1 becomes "1", which
            // passes the check in OK.
            this.CycleTextBox.Text = cycleValue.ToString(CultureInfo.InvariantCulture);
            if( type == 0 ) 
            {
                this.CycleTextBlock.Text = "日";
            }
            else if ( type == 1 )
            {
                this.CycleTextBlock.Text = "分钟";
            }
            this._code = code;

            // Focusing and selecting all lets the user's first keystroke replace the default
            // value.
            this.CycleTextBox.Focus();
            this.CycleTextBox.SelectAll();
        }

        private void ButtonOK_OnClick(object sender, RoutedEventArgs e)
        {
            // Accepts only positive integers with no leading zero: "5" and "120" pass, while "0",
            // "05", "-3" and "" fail. There is no upper bound, and the text is sent as typed.
            if ( !Regex.IsMatch(this.CycleTextBox.Text, "^[1-9]\\d*$"))
            {
                FXMessageManager.Instance().Show( "输入周期不正确，请重新输入!", "提示", MessageBoxButton.OK, MessageBoxImage.Hand, MsgDirection.Right, null);
                return;
            }

            //向主窗体传送消息 以进行切换
            this.Close();
            // The symbol joins code, type index and cycle with hyphens, e.g. code "ABC", index 1
            // and "5" give "ABC-1-5".
            Messenger.Default.Send<CtrlMessage>(CtrlMessage.CreateMessage(MessageType.CycleSet, new SymbolField{Symbol = _code + "-" + this.TypeComboBox.SelectedIndex.ToString(CultureInfo.InvariantCulture) + "-" + this.CycleTextBox.Text}));
        }

        private void ButtonCancel_OnClick( object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TypeComboBox_OnSelectionChanged( object sender, SelectionChangedEventArgs e)
        {
            // Selection can change while InitializeComponent is still building the window, before
            // the text block exists.
            if (this.CycleTextBlock == null)
            {
                return;
            }

            // Any index other than 0 or 1 leaves the label unchanged.
            if ( this.TypeComboBox.SelectedIndex == 0)
            {
                this.CycleTextBlock.Text = "日";
            }
            else if ( this.TypeComboBox.SelectedIndex == 1)
            {
                this.CycleTextBlock.Text = "分钟";
            }
        }
    }
}
