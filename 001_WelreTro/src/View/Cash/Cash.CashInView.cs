/*
 * Code-behind for a withdrawal-style deposit request form. Whenever it becomes visible it asks
 * CoreComm for the bank list, then fills the bank combo box from the response. It keeps the actual
 * amount in step with the applied amount and the money type. Submitting asks for confirmation
 * before calling ReqCashInApply, and the response handler reports the result only while this view
 * is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Tornenor.Base.Core;
using Tornenor.Base.Common;
using Tornenor.Base.Util;

using Tornenor.Expression.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.Core;
using WelreTro.Common;
using Tornenor.Expression;

namespace WelreTro.View.Cash {
  /// <summary>
  /// CashIn.xaml 的交互逻辑
  /// </summary>
  public partial class CashInView : CommonQuoteView {
    public CashInView() {
      InitializeComponent();

      // 配置颜色
      this.border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
      this.fieldBank.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
      this.fieldMoneyType.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
      this.fieldApplyAmount.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
      this.fieldActualAmount.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
      this.textNote1.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
      this.textNote2.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
      this.comboBoxBank.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
      this.comboBoxBank.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
      this.comboBoxMoneyType.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
      this.comboBoxMoneyType.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
      this.numericUpDownApplyAmount.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
      this.numericUpDownActualAmount.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);

      // Index 0 is the entry that both conversions and applyButton_Click treat as RMB; any other
      // index counts as USD.
      this.comboBoxMoneyType.SelectedIndex = 0;

      // Every visibility change clears both amounts, but only becoming visible (NewValue true)
      // re-queries the bank list. That result arrives later in ResQueryMainBank.
      this.IsVisibleChanged += (s, e) => {
        if((Boolean)e.NewValue) {
          CoreComm.Instance().ReqQueryMainBank("");
        }
        Reset();
      };       

      // For index 0, the actual amount is the applied amount divided by 0.82 and passed with 2 to
      // CommonUtil.FormatPriceDouble, so 100 gives about 121.95. Other types copy the amount
      // unchanged, and a null value leaves the actual amount as it is.
      this.numericUpDownApplyAmount.ValueChanged += (s, e) => {
        Object theValue = this.numericUpDownApplyAmount.Value;
        if(theValue != null) {
          double theDoubleValue = (double)this.numericUpDownApplyAmount.Value;
          if(comboBoxMoneyType.SelectedIndex == 0) {
            double theResult = CommonUtil.FormatPriceDouble((Double)theDoubleValue / 0.82, 2);
            numericUpDownActualAmount.Value = theResult;
          } else {
            numericUpDownActualAmount.Value = theDoubleValue;
          }
        }
      };

      // Same calculation as above, so switching money type recomputes the actual amount from the
      // current applied amount.
      this.comboBoxMoneyType.SelectionChanged += (s, e) => {
        Object theValue = this.numericUpDownApplyAmount.Value;
        if(theValue != null) {
          double theDoubleValue = (double)this.numericUpDownApplyAmount.Value;
          if(comboBoxMoneyType.SelectedIndex == 0) {
            double theResult = CommonUtil.FormatPriceDouble((Double)theDoubleValue / 0.82, 2);
            numericUpDownActualAmount.Value = theResult;
          } else {
            numericUpDownActualAmount.Value = theDoubleValue;
          }
        }
      };

    }

    #region Protected Method & Virtual Method

    /// <summary>
    /// Setting the applied amount to 0 also fires its ValueChanged handler, which writes 0 into the
    /// actual amount.
    /// </summary>
    public override void Reset() {
      this.numericUpDownApplyAmount.Value = 0;
      this.numericUpDownActualAmount.Value = 0;
    }

    #endregion

    private void comboBoxBank_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
      if(e.Key == Key.Return) {
        this.comboBoxMoneyType.Focus();
      }
    }

    private void comboBoxMoneyType_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
      if(e.Key == Key.Return) {
        this.numericUpDownApplyAmount.Focus();
      }
    }

    /// <summary>
    /// Return submits by calling the click handler with null arguments, which it never reads.
    /// </summary>
    private void numericUpDownApplyAmount_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
      if(e.Key == Key.Return) {
        this.applyButton_Click(null, null);
      }
    }

    /// <summary>
    /// Nothing is sent without a selected bank. The money type constant follows the combo index.
    /// Only a Yes or OK answer issues the request, and the outcome returns through ResCashInApply.
    /// </summary>
    private void applyButton_Click(object sender, RoutedEventArgs e) {
      // 申请
      if(this.comboBoxBank.SelectedValue == null) {
        return;
      }
      String theBankAccount = this.comboBoxBank.SelectedValue.ToString();
      String theAmount = this.numericUpDownApplyAmount.Value.ToString();
      String theMoneyType = this.comboBoxMoneyType.SelectedIndex == 0 ? FXConstant.FX_MONEYTYPE_RMB : FXConstant.FX_MONEYTYPE_USD;
      // The prompt appends the selected item's Content, so comboBoxMoneyType items are cast to
      // ComboBoxItem.
      String theApplyInfo = "您确定申请存入" + theAmount + "," + ((ComboBoxItem)(comboBoxMoneyType.SelectedItem)).Content.ToString();
      MessageBoxResult theResult = 
        FXMessageManager.Instance().Show(theApplyInfo, "存入申请", MessageBoxButton.YesNo, MessageBoxImage.Question);
      if(theResult == MessageBoxResult.Yes ||
         theResult == MessageBoxResult.OK) {
        CoreComm.Instance().ReqCashInApply(theBankAccount, theAmount, theMoneyType, "");
      }
    }


    #region 响应事件

    /// <summary>
    /// On a zero return code, the rows are applied through SynContext.Post. Each row needs BankName
    /// and BankCode keys and is shown as "name code" with the code as its value. The first entry is
    /// selected when any exist, and a non-zero code leaves the list untouched.
    /// </summary>
    public override void ResQueryMainBank(WfDataSet dataset) {
      base.ResQueryMainBank(dataset);
      if(dataset.ReturnCode == 0) {
        SynContext.Post(state => {
          this.comboBoxBank.Items.Clear();
          foreach(Dictionary<String, String> item in dataset.Value) {
            this.comboBoxBank.Items.Add(
              new DisplayValuePair<String, String>(item["BankName"] + " " + item["BankCode"], item["BankCode"]));
          }
          if(this.comboBoxBank.Items.Count > 0) {
            this.comboBoxBank.SelectedIndex = 0;
          }
        }, dataset);
      }
    }

    /// <summary>
    /// Success reads ApplyID from the first row, shows it, clears the amounts and sends
    /// RefreshQureyCash so listeners can reload cash data. Failure shows ErrorInfo instead.
    /// </summary>
    public override void ResCashInApply(WfDataSet dataset) {
      base.ResCashInApply(dataset);

      // 提示申请结果
      SynContext.Post(state => {
        if(this.Visibility == System.Windows.Visibility.Visible) {
          if(dataset.ReturnCode == 0) {
            String applyId = dataset.Value[0]["ApplyID"];
            FXMessageManager.Instance().Show(
              "您的申请码是[" + applyId, "申请成功", 
              MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            this.Reset();
            // 刷新资金界面
            Messenger.Default.Send(CtrlMessage.CreateMessage(
              MessageType.RefreshQureyCash, null));
          } else {
            FXMessageManager.Instance().Show(
              dataset.ErrorInfo, "申请失败", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
          }
        }
      }, null);
    }

    #endregion
  }
}
