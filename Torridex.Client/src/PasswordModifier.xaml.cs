/*
 * Runs a modal password-change dialog: Show builds the control, calls Confirmer_Loaded itself to
 * wrap it in a fixed-size ThemeWindow owned by the main window, and shows it modally. OK checks
 * the new password's characters, then Apply checks the confirmation and sends the change through
 * LoginAccount.Instance; success or Cancel ends the dialog through DialogResult.
 */
namespace Torridex.Client {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media;

	public partial class PasswordModifier : UserControl {
		private ThemeWindow _host;

		public PasswordModifier() {
			InitializeComponent();
		}
		
		private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
			MainWindow.Instance.Activate();
			this.Ending(false);
		}

		/// <summary>
		/// 结束对话框（修改成功为 true）。
		/// </summary>
		private void Ending(bool result) {
			// Setting DialogResult on a window opened with ShowDialog closes it and returns this
			// value to the caller.
			_host.DialogResult = result;
		}

		private void ButtonOk_Click(object sender, RoutedEventArgs e) {
			if (pbNewPassword.Password.Length <= 0) {
				tbError.Text = "密码不能为空";
			}
			else {
				int num = 0;
				// Any character outside ASCII digits and letters stops validation with an error,
				// e.g. "ab_1" fails at '_'.
				while(num<pbNewPassword.Password.Length) {
					if (pbNewPassword.Password[num] >= '0' && pbNewPassword.Password[num] <= '9') {
					}
					else if (pbNewPassword.Password[num] >= 'A' && pbNewPassword.Password[num] <= 'Z') {
					}
					else if (pbNewPassword.Password[num] >= 'a' && pbNewPassword.Password[num] <= 'z') {
					} else {
						tbError.Text = "密码中不能包括非字母或数字"; return;
					}
					num++;
				}
				bool[] types = { false, false, false, false };
				foreach (var ch in pbNewPassword.Password) {
					if (ch >= '0' && ch <= '9') types[0] = true;
					if (ch >= 'A' && ch <= 'Z') types[1] = true;
					if (ch >= 'a' && ch <= 'z') types[2] = true;
				}
				// Needs at least one digit and one letter of either case: "abc123" goes on to
				// Apply, while "abcdef" or "12345" only shows the message box and saves nothing.
				if (!types[0] || !(types[1] || types[2])) {
					MessageBox.Show("密码中必须含有一个数字和两个字母（或数字），否则密码不会保存");
				} else
					this.Apply();
			}
		}

		private void Apply() {
			if (String.IsNullOrEmpty(pbNewPassword.Password)) {
				tbError.Text = "密码不能为空";
				return;
			} else if (String.IsNullOrEmpty(pbNewPasswordConfirm.Password)) {
				tbError.Text = "请输入确认密码";
				return;
			} else if (pbNewPassword.Password != pbNewPasswordConfirm.Password) {
				tbError.Text = "确认错误，请重新确认密码";
				return;
			}
			// Stored in converted form before ModifyPassword runs; if it returns false, the dialog
			// stays open with a busy message.
			LoginAccount.Instance.Password = SecurityPassword.Convert(pbNewPassword.Password);
			if (!LoginAccount.Instance.ModifyPassword()) {
				tbError.Text = "服务器繁忙，请稍后再试";
			} else
				this.Ending(true);
		}

		private void Confirmer_Loaded(object sender, RoutedEventArgs e) {
			ThemeWindow.ChangeShape(this, _host = new ThemeWindow(Resources["DropShadowBorder"] as SolidColorBrush));
			_host.Content = this;
			_host.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			_host.Title							= "修改密码";
			_host.Width							= 315;
			_host.Height						= 172;
			_host.ResizeMode					= ResizeMode.NoResize;
			_host.ShowMinimizeIcon.Visibility	= Visibility.Collapsed;
			_host.ShowMaximizeIcon.Visibility	= Visibility.Collapsed;
			_host.HideMenusButton();
		}

		public static void Show() {
			PasswordModifier confirmer = new PasswordModifier();
			confirmer.Confirmer_Loaded(confirmer, null);
			confirmer._host.Owner = MainWindow.Instance;
			confirmer._host.ShowDialog();
		}
	}
}
