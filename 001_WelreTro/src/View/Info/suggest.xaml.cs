/*
 * Code-behind for a window whose only behaviour is closing on Escape, marking that key handled
 * before the base handler runs.
 */
using System.Windows;
using System.Windows.Input;
using Tornenor.Expression.Controls;
using WelreTro.Core;

namespace WelreTro.View.Info {
	/// <summary>
	/// Suggest.xaml 的交互逻辑
	/// </summary>
	public partial class Suggest : FXWindow {
		public Suggest() {
			this.InitializeComponent();
		}

		protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e) {
			if(e.Key == Key.Escape) {
				e.Handled = true;
				Close();
			}
			base.OnKeyDown(e);
		}
	}
}
