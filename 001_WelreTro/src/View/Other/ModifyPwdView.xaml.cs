/*
 * Provides a password change form. The constructor colours the fields. Return in each box moves
 * focus to the next box, and Return in the confirm box submits. confirmButton_Click checks the new
 * password locally before sending a modify request through CoreComm. The server's answer arrives
 * in the ResModifyPassword override, which reports success or the returned error and clears the
 * boxes on success. The key handlers of the three password boxes mark every key other than Return
 * and the digit keys as handled.
 */
using System.Text.RegularExpressions;
using Tornenor.Base.Common;
using Tornenor.Base.Core;
using Tornenor.Expression;
using Tornenor.Expression.Controls;
using WelreTro.Common;
using WelreTro.Core;

namespace WelreTro.View.Other
{
	/// <summary>
	/// Interaction logic for ModifyPwdView.xaml
	/// </summary>
	public partial class ModifyPwdView : CommonQuoteView
	{
		public ModifyPwdView()
		{
			InitializeComponent();

			border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);
			fieldPwdType.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			fieldOldPwd.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			fieldNewPwd.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			fieldNewPwdConfirm.Foreground = BaseColors.GetBrush(BaseColors.QuoteField);
			comboBoxPwdType.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
			comboBoxPwdType.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
			passwordBoxOld.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
			passwordBoxOld.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
			passwordBoxNew.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
			passwordBoxNew.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);
			passwordBoxNewConfirm.Foreground = BaseColors.GetBrush(BaseColors.TradeInput);
			passwordBoxNewConfirm.Background = BaseColors.GetBrush(BaseColors.TradeInputBg);

			// Index 0 selects the first entry of the type list, so the combo box never starts with
			// nothing selected.
			comboBoxPwdType.SelectedIndex = 0;
		}

		/// <summary>
		/// Clears only the three password boxes; the selected password type is kept as it was.
		/// </summary>
		public override void Reset()
		{
			passwordBoxOld.Password = "";
			passwordBoxNew.Password = "";
			passwordBoxNewConfirm.Password = "";
		}

		private void comboBoxPwdType_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				passwordBoxOld.Focus();
				passwordBoxOld.SelectAll();
			}
		}

		private void passwordBoxOld_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				passwordBoxNew.Focus();
				passwordBoxNew.SelectAll();
			}
			else if (!IsNumInput(e))
			{
				// Any key other than Return or a digit, from the top row or the keypad, reaches
				// this line and is marked handled.
				e.Handled = true;
			}
		}

		private void passwordBoxNew_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				passwordBoxNewConfirm.Focus();
				passwordBoxNewConfirm.SelectAll();
			}
			else if (!IsNumInput(e))
			{
				e.Handled = true;
			}
		}

		private void passwordBoxNewConfirm_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// The click handler reads neither of its arguments, so passing nulls runs the same
				// validation path as pressing the button.
				confirmButton_Click(null, null);
			}
			else if (!IsNumInput(e))
			{
				e.Handled = true;
			}
		}

		private void confirmButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// In .NET, \w matches letters, digits and underscore, so "abc12345" (8 characters)
			// passes, while "abc1234" (7) or any 16-character string fails. This format check runs
			// before the two comparisons below.
			if (!Regex.IsMatch(passwordBoxNew.Password, "^\\w{8,15}$"))
			{
				FXMessageManager.Instance().Show("密码必须是长度8-15位的数字或字母.", "错误提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, MsgDirection.None, null);
				passwordBoxNew.Focus();
				passwordBoxNew.SelectAll();
				return;
			}
			else if (passwordBoxNew.Password == passwordBoxOld.Password)
			{
				FXMessageManager.Instance().Show("新密码不能与旧密码一样.", "错误提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, MsgDirection.None, null);
				passwordBoxNew.Focus();
				passwordBoxNew.SelectAll();
				return;
			}
			else if (passwordBoxNew.Password != passwordBoxNewConfirm.Password)
			{
				FXMessageManager.Instance().Show("您输入的新密码不一致，请重新输入!", "错误提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, MsgDirection.None, null);
				passwordBoxNew.Focus();
				passwordBoxNew.SelectAll();
				return;
			}

			// Reached only after all three checks pass. The confirm value is sent as well, and the
			// last argument is an empty string.
			CoreComm.Instance().ReqModifyPassword(passwordBoxOld.Password, passwordBoxNew.Password, passwordBoxNewConfirm.Password, "");
		}

		public override void ResModifyPassword(WfDataSet dataset)
		{
			base.ResModifyPassword(dataset);
			// The reply is handled later through Post rather than inline. The dataset is passed as
			// the state and is also captured by the lambda.
			SynContext.Post((state) =>
			{
				// A ReturnCode of 0 counts as success; any other value shows dataset.ErrorInfo in
				// an error box.
				if (dataset.ReturnCode == 0)
				{
					FXMessageManager.Instance().Show("修改登录密码成功.", "修改密码", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk, MsgDirection.None, null);
					// Clearing after a successful change leaves the three boxes empty for the next
					// attempt.
					Reset();
				}
				else
				{
					FXMessageManager.Instance().Show(dataset.ErrorInfo, "错误提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, MsgDirection.None, null);
				}
			}, dataset);
		}

		static bool IsNumInput(System.Windows.Input.KeyEventArgs e)
		{
			// D0–D9 are the top-row digit keys and NumPad0–NumPad9 the keypad digits; for example,
			// Key.A or Key.Back returns false.
			if ((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9) ||
				(e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9))
			{
				return true;
			}

			return false;
		}
	}
}
