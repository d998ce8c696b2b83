/*
 * Code-behind for a withdrawal request form, built the same way as the deposit view but with a
 * single amount and a fixed money type. It reloads the bank list each time it becomes visible and
 * fills the combo box from the response. Return moves focus from bank to amount and then submits.
 * A confirmed request goes to ReqCashOutApply, and the visible view reports the returned apply ID
 * or error.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Tornenor.Base.Core;
using Tornenor.Base.Common;

using Tornenor.Expression.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelreTro.Core;
using WelreTro.Common;
using Tornenor.Expression;


namespace WelreTro.View.Cash {
	/// <summary>
	/// CashOut.xaml 的交互逻辑
	/// </summary>
	public partial class CashOutView : CommonQuoteView {
		public CashOutView() {
			this.InitializeComponent();

			// 配置颜色
			this.border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
			this.fieldBank.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			this.fieldAmount.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			this.comboBoxBank.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
			this.comboBoxBank.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
			this.numericUpDownAmount.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
			this.numericUpDownAmount.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);

			// Every visibility change zeroes the amount; only becoming visible (NewValue true)
			// requests the bank list again.
			this.IsVisibleChanged += (s, e) => {
				if((Boolean)e.NewValue) {
					CoreComm.Instance().ReqQueryMainBank("");
				}
				Reset();
			};
		}

		#region Protected Method & Virtual Method

		public override void Reset() {
			this.numericUpDownAmount.Value = 0;
		}

		#endregion

		private void comboBoxBank_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			if(e.Key == Key.Return) {
				this.numericUpDownAmount.Focus();
			}
		}

		/// <summary>
		/// Calls the click handler directly with null arguments, which it does not use.
		/// </summary>
		private void numericUpDownAmount_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			if(e.Key == Key.Return) {
				this.applyButton_Click(null, null);
			}
		}

		/// <summary>
		/// Returns silently with no bank selected. The prompt always names USD, and the request
		/// always passes "dollar" as money type. It is sent only on a Yes or OK answer.
		/// </summary>
		private void applyButton_Click(object sender, RoutedEventArgs e) {
			// 申请
			if(this.comboBoxBank.SelectedValue == null) {
				return;
			}
			String theBankAccount = this.comboBoxBank.SelectedValue.ToString();
			String theAmount = this.numericUpDownAmount.Value.ToString();
			String theApplyInfo = "您确定申请取出" + theAmount + "USD吗？";
			MessageBoxResult theResult = 
				FXMessageManager.Instance().Show(theApplyInfo, "取出申请", (MessageBoxButton.YesNo), MessageBoxImage.Question);
			if(theResult == MessageBoxResult.Yes ||
				 theResult == MessageBoxResult.OK) {
				CoreComm.Instance().ReqCashOutApply(
					theBankAccount, theAmount, "dollar", "");
			}
		}


		#region 响应事件

		/// <summary>
		/// Runs on a zero return code only. It rebuilds the list through SynContext.Post from the
		/// BankName and BankCode of each row, then selects the first entry if there is one.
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
		/// Dialogs appear only while this view is visible. Success shows ApplyID from the first
		/// row, zeroes the amount and sends RefreshQureyCash; failure shows ErrorInfo.
		/// </summary>
		public override void ResCashOutApply(WfDataSet dataset) {
			base.ResCashOutApply(dataset);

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
