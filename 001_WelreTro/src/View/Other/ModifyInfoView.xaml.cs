/*
 * Shows the client's contact details in an editable form, along with a read-only name, a bank list
 * and a bulletin text, and sends edited contact fields back to the server. Each time the view
 * becomes visible it requests the main bank list and the user info, and the result overrides below
 * fill the controls from the returned dataset. These fill-ins, and the success or failure message
 * after a modify request, are posted through SynContext instead of touching controls directly.
 * Saving can start from the confirm button or from Enter in the address box.
 */
using GalaSoft.MvvmLight.Threading;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tornenor.Base.Common;
using WelreTro.Common;
using WelreTro.Core;
using Tornenor.Base.Util;
using Tornenor.Base.Core;
using GalaSoft.MvvmLight.Messaging;
using Tornenor.Expression;
using Tornenor.Expression.Controls;

namespace WelreTro.View.Other
{
    /// <summary>
    /// ModifyInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyInfoView : CommonQuoteView
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModifyInfoView()
        {
            InitializeComponent();
            // Colours come from the shared BaseColors palette. The name, remark and bank controls
            // only get a foreground, while the five editable contact boxes also get the input
            // background.
            this.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
            border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
            textClientName.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            textRemark.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            comboBoxBank.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            textPhoneCode.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
            textPhoneCode.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            textMobile.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
            textMobile.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            textZipCode.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
            textZipCode.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            textEmail.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
            textEmail.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
            textAddress.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
            textAddress.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);

            // The queries are sent again on every show, not just the first, so the form reloads
            // current server data each time it is opened.
            this.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    CoreComm.Instance().ReqQueryMainBank("");
                    CoreComm.Instance().ReqQueryUserInfo("");
                }
            };
        }

        private void textAddress_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return submits. The handler receives null sender and args, which it never
            // reads.
            if (e.Key == Key.Return)
            {
                confirmButton_Click(null, null);
            }
        } 

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {

            // Only the five contact fields are sent. The client name, bank selection and remark
            // are display-only and are left out of the request. Values are sent as typed, with no
            // trimming or validation here.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[RspMsgFieldDef.PhoneCode] = textPhoneCode.Text;
            data[RspMsgFieldDef.Mobile] = textMobile.Text;
            data[RspMsgFieldDef.ZipCode] = textZipCode.Text;
            data[RspMsgFieldDef.Email] = textEmail.Text;
            data[RspMsgFieldDef.Address] = textAddress.Text;
            CoreComm.Instance().ReqModifyClientInfo(data,"");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ResQueryMainBank(WfDataSet dataset) 
        {
            base.ResQueryMainBank(dataset);
            // A non-zero return code leaves the bank list and remark as they were.
            if (dataset.ReturnCode == 0)
            {
                SynContext.Post((state) =>
                {
                    comboBoxBank.Items.Clear();
                    foreach (var dic in dataset.Value)
                    {
                        // Each entry shows code and name joined by a colon, for example code "A1"
                        // and name "Bank" give "A1:Bank".
                        comboBoxBank.Items.Add(new ComboItem<string>(dic[RspMsgFieldDef.BankCode] + ":" + dic[RspMsgFieldDef.BankName]));
                    }                    
                    // The first bank is preselected whenever the list is not empty. An empty
                    // result leaves the combo empty with no selection.
                    if (comboBoxBank.Items.Count > 0)
                    {
                        comboBoxBank.SelectedIndex = 0;
                    }
                    // The bulletin text is read from the first row only. An empty result keeps
                    // whatever remark was shown before.
                    if (dataset.Value.Count > 0) {
                        textRemark.Text = dataset.Value[0][RspMsgFieldDef.BulletinBoard];
                    }

                }, dataset);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ResQueryUserInfo(WfDataSet dataset) 
        {
            base.ResQueryUserInfo(dataset);
            if (dataset.ReturnCode == 0)
            {
                SynContext.Post((state) =>
                {
                    // Every field is read from the first row via GetDicValueByKey. A failed query
                    // or an empty or null result leaves the current text unchanged.
                    if (dataset.Value != null && dataset.Value.Count > 0)
                    {
                        textClientName.Text = CommonUtil.GetDicValueByKey(dataset.Value[0],RspMsgFieldDef.ClientName);
                        textPhoneCode.Text = CommonUtil.GetDicValueByKey(dataset.Value[0], RspMsgFieldDef.PhoneCode);
                        textMobile.Text = CommonUtil.GetDicValueByKey(dataset.Value[0], RspMsgFieldDef.Mobile);
                        textZipCode.Text = CommonUtil.GetDicValueByKey(dataset.Value[0], RspMsgFieldDef.ZipCode);
                        textEmail.Text = CommonUtil.GetDicValueByKey(dataset.Value[0], RspMsgFieldDef.Email);
                        textAddress.Text = CommonUtil.GetDicValueByKey(dataset.Value[0], RspMsgFieldDef.Address);
                    }

                }, dataset);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ResModifyClientInfo(WfDataSet dataset) 
        {
            base.ResModifyClientInfo(dataset);
            // Unlike the two query handlers, this one always posts, so the user sees a dialog for
            // both outcomes. On failure the server's ErrorInfo becomes the message body.
            SynContext.Post((state) =>
            {
                if (dataset.ReturnCode == 0)
                {                    
                    FXMessageManager.Instance().Show("修改个人信息成功", "消息提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else 
                {
                    FXMessageManager.Instance().Show(dataset.ErrorInfo, "修改个人信息失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }, dataset);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Reset()
        {
            // Only the six text boxes are cleared. The bank list and remark keep their contents
            // until the next query replaces them.
            textClientName.Text = string.Empty;
            textPhoneCode.Text = string.Empty;
            textMobile.Text = string.Empty;
            textZipCode.Text = string.Empty;
            textEmail.Text = string.Empty;
            textAddress.Text = string.Empty;
        }
    }
}
