namespace Torridex.Client {
	using System;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Controls;
	using Torridex.Service.Data;
	using System.Windows.Media.Animation;

	/// <summary>
	/// 用户登录分页
	/// </summary>
	public partial class LoginPage {
		/// <summary>
		/// Set by each constructor call, so it refers to the latest page.
		/// </summary>
		public static LoginPage Instance;

		public LoginPage() {
			InitializeComponent();
			Instance = this;
			this.Initialize();
		}

		/// <summary>
		/// 初始化
		/// </summary>
		private void Initialize() {
		}
		
		private void AccountTextChanged(object sender, TextChangedEventArgs e) {
		}

		/// <summary>
		/// KeyDown bubbles up from the child controls, so Enter in any field submits.
		/// </summary>
		private void FormKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			switch (e.Key) { 
			case Key.Enter:
					Submit();
					break;
			}
		}
		
		/// <summary>
		/// 安全输入的密码改变时
		/// </summary>
		private void EditPassword_PasswordChanged(object sender, RoutedEventArgs e) {
		}

		private void ButtonRegister_Click(object sender, RoutedEventArgs e){
		}
		
		private void ButtonLogin_Click(object sender, RoutedEventArgs e) {
			Submit();
		}

		/// <summary>
		/// 可能登录
		/// </summary>
		private void InternalSignin() {
			var HistoryAccount = App.TorridexSettings.Accounts.Find(a => a.Account == EditAccount.Text);
			if (HistoryAccount != null) {//登录账户存在
				// The typed password is used only when the saved one converts to empty; otherwise
				// LoginAccount.Instance.Password is not touched here.
				if (String.IsNullOrEmpty(SecurityPassword.Convert(HistoryAccount.Password))) {
					// An empty typed password stops sign-in before anything is connected or saved.
					if (String.IsNullOrEmpty(SecurityPassword.Convert(EditPassword.Password))) {
						LabelStatus.Text = "密码不能为空";
						return;
					}
					HistoryAccount.Password = EditPassword.Password;
					LoginAccount.Instance.Password = HistoryAccount.Password;
				}
			}
			LoginAccount.Instance.Account = EditAccount.Text;
			LoginAccount.Instance.Status = EditStatus.Status;
			// Statuses other than these four leave the icon unchanged.
			switch(LoginAccount.Instance.Status) {
				case ContactStatus.Online: {
					EditStatus.Icon = ContactStatusSelector.OnlineImage;
					break;
				}
				case ContactStatus.OnlineMobile: {
					EditStatus.Icon = ContactStatusSelector.OnlineMobileImage;
					break;
				}
				case ContactStatus.OnlineBusy: {
					EditStatus.Icon = ContactStatusSelector.OnlineBusyImage;
					break;
				}
				case ContactStatus.OnlineHide: {
					EditStatus.Icon = ContactStatusSelector.OnlineHideImage;
					break;
				}
			}
			// Called from the UI thread, Invoke runs Connect inline, so Login returns before the
			// account is saved below.
			Application.Current.Dispatcher.Invoke((Action)(() => Connect()));

			if (HistoryAccount != null) {//登录账户存在
				HistoryAccount.Password = LoginAccount.Instance.Password;
				HistoryAccount.RememberPassword = true;
			}
			else {
				// A new account is stored with IsOutSide true and the current time.
				var LocalAccount = new LoginAccount() { 
					Account=LoginAccount.Instance.Account, 
					Password=LoginAccount.Instance.Password,
					LastTime = DateTime.Now,
					IsOutSide = true,
					RememberPassword = true
				};
				App.TorridexSettings.Accounts.Add(LocalAccount);
			}

			App.TorridexSettings.Save();
		}
		
		private void Connect() {
			ShowStatus("正在访问网络");
			DisableSubmit();

			LoginAccount.Instance.Login();

			LoginAccount.Instance.IsOutSide = false;
		}

		/// <summary>
		/// 显示登录状态
		/// </summary>
		public void ShowStatus(string status) {
			// MainWindow.Instance must exist here; there is no null check.
			MainWindow.Instance.ShowStatus(status);
			LabelStatus.Text = status;
		}

		/// <summary>
		/// 完成登录
		/// </summary>
		public void Completed() {
			// 显示登录后的面板
			MainWindow.Instance?.ShowSignin();

			EnableSubmit();
		}

		/// <summary>
		/// 被踢下线
		/// </summary>
		public void Kicked() {
			// 返回登录页面
			MainWindow.Instance.Dispatcher.Invoke((Action)(() => {
				MainWindow.Instance?.Cancel();
				ShowStatus(null);
			}));
		}

		/// <summary>
		/// 权限认证
		/// </summary>
		public void Submit() {
			// Sign-in runs only for a non-empty account that passes Util.IsMyNumber; otherwise
			// only the message changes.
			if (String.IsNullOrEmpty(EditAccount.Text)) {
				LabelStatus.Focus();
				LabelStatus.Text = "账号不能为空";
			}
			else if (!Util.IsMyNumber(EditAccount.Text)) {
				LabelStatus.Focus();
				LabelStatus.Text = "账号必须为数字";
			}
			else {
				InternalSignin();
			}
		}
		/// <summary>
		/// 可以认证
		/// </summary>
		public void EnableSubmit() {
			ButtonLogin.IsEnabled = true;
			ButtonLogin.Focus();
		}
		/// <summary>
		/// 不能认证
		/// </summary>
		public void DisableSubmit() {
			// Focus moves to the label before the button is disabled.
			LabelStatus.Focus();
			ButtonLogin.IsEnabled = false;
		}
		/// <summary>
		/// 初始化自动验证
		/// </summary>
		internal void SetSecurityPassword(string password) {
			// The saved value goes through SecurityPassword.Convert before it fills the box.
			EditPassword.Password = SecurityPassword.Convert(password);
		}

		internal void SetPassword(string password) {
			EditPassword.Password = password;
		}
	}
}
