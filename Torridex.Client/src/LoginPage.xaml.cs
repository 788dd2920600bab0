/*
 * Drives the login form: it fills the account box from saved history, validates the typed account,
 * copies the form into the shared LoginAccount.Instance, starts the login and writes the account
 * back into Settings. Submit is the single entry for the button, the Enter key and the one-time
 * automatic login. Completed and Kicked marshal onto the dispatcher before touching the window.
 */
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
		public static LoginPage Instance;

		/// <summary>
		/// 自动登录只在程序启动后的第一个登录页做一次（被踢下线回到登录页时不再自动登录）
		/// </summary>
		private static bool _autoSignedIn;

		public LoginPage() {
			InitializeComponent();
			Instance = this;
			this.Initialize();
		}

		/// <summary>
		/// 初始化
		/// </summary>
		private void Initialize() {
			// 历史帐户，预先填入上次登录的帐户
			foreach (var account in Settings.Instance.Accounts) {
				EditAccount.Items.Add(account.LoginName);
			}
			if (!String.IsNullOrEmpty(Settings.Instance.LastAccount)) {
				EditAccount.Text = Settings.Instance.LastAccount;
				// Called directly with a null event argument, which the handler never reads, so
				// the remembered password and status are applied now.
				AccountTextChanged(EditAccount, null);
			}
			// 自动登录：上次的帐户记住了密码
			if (Settings.Instance.AutoSignin && !_autoSignedIn && !String.IsNullOrEmpty(EditPassword.Password)) {
				_autoSignedIn = true;
				// Loaded priority defers Submit until the page has loaded instead of running it
				// inside the constructor.
				Dispatcher.BeginInvoke(Submit, System.Windows.Threading.DispatcherPriority.Loaded);
			}
		}
		
		/// <summary>
		/// 帐号改变时带出历史帐户记住的密码和状态
		/// </summary>
		private void AccountTextChanged(object sender, TextChangedEventArgs e) {
			var HistoryAccount = Settings.Instance.Accounts.Find(a => a.LoginName == EditAccount.Text);
			if (HistoryAccount != null) {
				FormRememberPassword.IsChecked = HistoryAccount.IsRememberPassword;
				// An Offline entry is not copied, so the selector keeps its current status.
				if (HistoryAccount.Status != ContactStatus.Offline) {
					EditStatus.Status = HistoryAccount.Status;
				}
				if (HistoryAccount.IsRememberPassword) {
					// Setting the box fires EditPassword_PasswordChanged, which converts the box
					// text again into LoginAccount.Instance.Password.
					SetSecurityPassword(HistoryAccount.Password);
				}
			}
		}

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
			// 登录帐户保存的是密码的保存形式
			LoginAccount.Instance.Password = SecurityPassword.Convert(EditPassword.Password);
		}

		private void ButtonRegister_Click(object sender, RoutedEventArgs e){
			StartFrame.Instance.Navigate(StartFramePage.Register);
		}
		
		private void ButtonLogin_Click(object sender, RoutedEventArgs e) {
			Submit();
		}

		/// <summary>
		/// 可能登录
		/// </summary>
		private void InternalSignin() {
			var HistoryAccount = Settings.Instance.Accounts.Find(a => a.LoginName == EditAccount.Text);
			if (HistoryAccount != null) {//登录账户存在
				// A history entry with no stored password needs a typed one, which then becomes
				// its stored password; accounts not in history skip this check.
				if (String.IsNullOrEmpty(SecurityPassword.Convert(HistoryAccount.Password))) {
					if (String.IsNullOrEmpty(SecurityPassword.Convert(EditPassword.Password))) {
						LabelStatus.Text = "密码不能为空";
						return;
					}
					HistoryAccount.Password = SecurityPassword.Convert(EditPassword.Password);
					LoginAccount.Instance.Password = HistoryAccount.Password;
				}
			}
			LoginAccount.Instance.LoginName = EditAccount.Text;
			LoginAccount.Instance.Status = EditStatus.Status;
			LoginAccount.Instance.LastTime = DateTime.Now;
			// Only these four statuses change the icon; any other keeps the current one.
			switch(LoginAccount.Instance.Status) {
				case ContactStatus.Online: {
					EditStatus.Icon = ContactStatusSelector.OnlineImage;
					break;
				}
				case ContactStatus.OnlineMobile: {
					EditStatus.Icon = ContactStatusSelector.OnlineMobileImage;
					break;
				}
				case ContactStatus.Busy: {
					EditStatus.Icon = ContactStatusSelector.OnlineBusyImage;
					break;
				}
				case ContactStatus.Hide: {
					EditStatus.Icon = ContactStatusSelector.OnlineHideImage;
					break;
				}
			}
			// Called from the UI thread, this Invoke runs Connect synchronously, so the history
			// below is saved after Login returns.
			Application.Current.Dispatcher.Invoke(() => Connect());

			// 不记住密码时历史帐户不保存密码
			var remember = FormRememberPassword.IsChecked == true;
			LoginAccount.Instance.IsRememberPassword = remember;
			if (HistoryAccount != null) {//登录账户存在
				// Without remember password the history entry loses its stored password.
				HistoryAccount.Password = remember ? LoginAccount.Instance.Password : null;
				HistoryAccount.IsRememberPassword = remember;
				HistoryAccount.Status = LoginAccount.Instance.Status;
			}
			else {
				// A first-time account is added with IsOutSide set; Connect clears it only on
				// LoginAccount.Instance, not on this copy.
				var LocalAccount = new LoginAccount() { 
					LoginName=LoginAccount.Instance.LoginName, 
					Password=remember ? LoginAccount.Instance.Password : null,
					Status = LoginAccount.Instance.Status,
					LastTime = DateTime.Now,
					IsOutSide = true,
					IsRememberPassword = remember
				};
				Settings.Instance.Accounts.Add(LocalAccount);
			}
			Settings.Instance.LastAccount = LoginAccount.Instance.LoginName;

			MainWindow.Instance.SaveConfiguration();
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
			MainWindow.Instance.ShowStatus(status);
			LabelStatus.Text = status;
		}

		/// <summary>
		/// 完成登录
		/// </summary>
		public void Completed() {
			// 由网络线程调用时转到界面线程
			Dispatcher.Invoke(() => {
				// 显示登录后的面板
				MainWindow.Instance?.ShowSignin();

				EnableSubmit();
			});
		}

		/// <summary>
		/// 被踢下线
		/// </summary>
		public void Kicked() {
			// 返回登录页面
			MainWindow.Instance.Dispatcher.Invoke(() => {
				MainWindow.Instance?.Cancel();
				ShowStatus(null);
			});
		}

		/// <summary>
		/// 权限认证
		/// </summary>
		public void Submit() {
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
			// Focus leaves the button before it is disabled.
			LabelStatus.Focus();
			ButtonLogin.IsEnabled = false;
		}
		/// <summary>
		/// 初始化自动验证
		/// </summary>
		internal void SetSecurityPassword(string password) {
			// Puts the converted form of a stored password into the box; SetPassword below puts
			// text in unchanged.
			EditPassword.Password = SecurityPassword.Convert(password);
		}

		internal void SetPassword(string password) {
			EditPassword.Password = password;
		}
	}
}
