/*
 * Builds the signed-in user's own panel. The constructor publishes the static Instance, lends the
 * panel's resources to the status selector, shows the nickname as a link button and binds the
 * selector's text to the account's mood, which TextMood then mirrors. The buttons open other
 * windows or send requests to the server. The portrait button opens the profile from buffered
 * data, or asks the server for it first. Picking a status maps the item's text to a status and an
 * icon, stores the status on LoginAccount.Instance, reports it and saves the account.
 */
namespace Torridex.Client {
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Controls;
	using Torridex.Service.Data;

	public partial class PersonalPanel : UserControl {
		/// <summary>
		/// This is overwritten by each constructor call, so it points at the most recently built
		/// panel.
		/// </summary>
		public static PersonalPanel Instance;

		public PersonalPanel() {
			InitializeComponent();
			Instance = this;

			// 从分页的资源中寻找资源键
			EditStatus.Resources = this.Resources;

			// LoginAccount.Instance must be set before this panel is built.
			ButtonPortrait.Content = HypertextButton.Create(LoginAccount.Instance.NickName);
			BindingEditStatus();
			// 帐户的状态（与托盘弹出面板一样）
			EditStatus.Status = LoginAccount.Instance.Status;
		}

		/// <summary>
		/// 绑定状态选择器
		/// </summary>
		internal void BindingEditStatus() {
			// Text follows LoginAccount.Instance.Mood, writing back on every change and showing
			// IDataErrorInfo errors.
			Binding binding = new Binding();
			binding.Source = LoginAccount.Instance;
			binding.Path = new PropertyPath("Mood");
			binding.ValidatesOnDataErrors = true;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

			EditStatus.SetBinding(ContactStatusSelector.TextProperty, binding);
			// 心情显示在状态旁
			TextMood.SetBinding(TextBlock.TextProperty, new Binding { Source = EditStatus, Path = new PropertyPath(ContactStatusSelector.TextProperty) });
		}

		private void ButtonGold_Click(object sender, RoutedEventArgs e) {
			// 金币记录由服务器返回后交给界面
			Net.Current.RecordingGold();
		}
		private void ButtonMailbox_Click(object sender, RoutedEventArgs e) {
			UIBehavior.OpenMessageWindow();
		}
		private void ButtonSettings_Click(object sender, RoutedEventArgs e) {
			SettingsPanel.Show();
		}
		private void ButtonPassword_Click(object sender, RoutedEventArgs e) {
			// PasswordModifier.Show uses ShowDialog, so this handler blocks until that dialog
			// closes.
			PasswordModifier.Show();
		}
		private void ButtonTheme_Click(object sender, RoutedEventArgs e) {
			ThemeSelector.Show();
		}

		private void ButtonPortrait_Click(object sender, RoutedEventArgs e) {
			// 自己的资料在登录时取得（BufferedData.Contacts）；还没有到时再取，到了打开（IncomingDispatch）
			if (Manager.m.BufferedData.Contacts.ContainsKey(LoginAccount.Instance.Id))
				ContactPersonalProfile.Show();
			else {
				// The waiter is registered before the request is sent, so the reply finds the id
				// it should open a profile for.
				GlobalDataSingleton.GetInstance().Waiters[MessageCode.GetContactProfile] = new[] { LoginAccount.Instance.Id };
				Net.Current.GetContactProfile(LoginAccount.Instance.Id);
			}
		}

		private void EditStatus_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// Matches on the exact item text, so any renamed item must be renamed here too. An
			// empty or unknown selection changes neither status nor icon. Status and icon are
			// always set together.
			switch (e.AddedItems.Count > 0 ? e.AddedItems[0] as string : null) {
				case "在线": {
					EditStatus.SetValue(ContactStatusSelector.StatusProperty, ContactStatus.Online);
					EditStatus.SetValue(ContactStatusSelector.IconProperty, ContactStatusSelector.OnlineImage);
					break;
				}
				case "在线(手机在线)": {
					EditStatus.SetValue(ContactStatusSelector.StatusProperty, ContactStatus.OnlineMobile);
					EditStatus.SetValue(ContactStatusSelector.IconProperty, ContactStatusSelector.OnlineMobileImage);
					break;
				}
				case "忙碌": {
					EditStatus.SetValue(ContactStatusSelector.StatusProperty, ContactStatus.Busy);
					EditStatus.SetValue(ContactStatusSelector.IconProperty, ContactStatusSelector.OnlineBusyImage);
					break;
				}
				case "隐身": {
					EditStatus.SetValue(ContactStatusSelector.StatusProperty, ContactStatus.Hide);
					EditStatus.SetValue(ContactStatusSelector.IconProperty, ContactStatusSelector.OnlineHideImage);
					break;
				}
			}
			// 与托盘弹出面板的状态选择一样：记入帐户，告诉服务器并保存
			LoginAccount.Instance.Status = EditStatus.Status;
			// The status is stored on the account first. The update and save then run after every
			// selection change, even when no case matched and the status stayed the same.
			UIBehavior.UpdateAccountStatus();
			UIBehavior.SaveCurrentAccount();
		}
	}
}
