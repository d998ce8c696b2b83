/*
 * Switches between three subviews (password change, info change and broker info) by marking one of
 * three buttons, showing its view and hiding the other two. The constructor selects the password
 * tab first.
 */
using System.Windows;
using System.Windows.Controls;
using Tornenor.Base.Core;
using TornenorControl;

namespace WelreTro.View.Other
{
	/// <summary>
	/// OtherView.xaml 的交互逻辑
	/// </summary>
	public partial class OtherView : UserControl
	{
		public OtherView()
		{
			InitializeComponent();

			border.BorderBrush = BaseColors.GetBrush(BaseColors.QuoteBorder);

			// Calling the handler directly, with a null event argument, makes the password view
			// the initial selection.
			Click(buttonModifyPwd, null);
		}

		private void Click(object sender, RoutedEventArgs e)
		{
			// A sender that is not a UserButton, or is not one of the three buttons, changes
			// nothing.
			var button = sender as UserButton;
			if (button != null)
			{
				if (button == buttonModifyPwd)
				{
					buttonModifyPwd.Marked = true;
					buttonModifyInfo.Marked = false;
					buttonBroker.Marked = false;

					modifyPwdView.Visibility = Visibility.Visible;
					// Hidden rather than Collapsed keeps each view's layout space while it is not
					// shown.
					modifyInfoView.Visibility = Visibility.Hidden;
					brokerInfoView.Visibility = Visibility.Hidden;
				}
				else if (button == buttonModifyInfo)
				{
					buttonModifyPwd.Marked = false;
					buttonModifyInfo.Marked = true;
					buttonBroker.Marked = false;

					modifyPwdView.Visibility = Visibility.Hidden;
					modifyInfoView.Visibility = Visibility.Visible;
					brokerInfoView.Visibility = Visibility.Hidden;
				}
				else if (button == buttonBroker)
				{
					buttonModifyPwd.Marked = false;
					buttonModifyInfo.Marked = false;
					buttonBroker.Marked = true;

					modifyPwdView.Visibility = Visibility.Hidden;
					modifyInfoView.Visibility = Visibility.Hidden;
					brokerInfoView.Visibility = Visibility.Visible;
				}
			}
		}
	}
}
