namespace Torridex.Client {
	using System.Windows;
	using System.Windows.Media.Animation;
	using Torridex.Service.Data;

	public partial class AddContactConfirm {
		/// <summary>
		/// The request being answered (asker's id and name).
		/// </summary>
		private AddContactData _data;

		/// <summary>
		/// Step one allows or refuses the request; step two collects a comment and a group name.
		/// </summary>
		public AddContactConfirm() {
			InitializeComponent();
		}
		
		private void ButtonOk_Click(object sender, RoutedEventArgs e) {
			Answer(AddContactState.Allow);
		}
		private void ButtonRefuse_Click(object sender, RoutedEventArgs e) {
			Answer(AddContactState.Refuse);
		}
		private void ButtonAllow_Click(object sender, RoutedEventArgs e) {
			ConfirmStepOne.Visibility = Visibility.Collapsed;
			ConfirmStepTwo.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Sends the answer with one's own comment and group for the asker, then closes.
		/// </summary>
		private void Answer(AddContactState state) {
			_data.AnswerId = LoginAccount.Instance.Id;
			_data.AnswerName = LoginAccount.Instance.NickName;
			_data.AnswerComment = EditComment.Text;
			_data.AnswerGroupName = EditGroupName.Text;
			Net.Current.AddContact(state, _data);
			Window.GetWindow(this).Close();
		}

		/// <summary>
		/// Opens the answer to a request received (the ADD_CONTACT reply "ALL") in a themed window.
		/// </summary>
		public static void Show(AddContactData data) {
			AddContactConfirm confirm = new AddContactConfirm() { _data = data };
			confirm.ConfirmStepTwo.Visibility = Visibility.Collapsed;
			confirm.EditGroupName.DisplayMemberPath = "Name";
			confirm.EditGroupName.ItemsSource = AppData.ContactList;
			confirm.EditGroupName.Text = Constants.DEFAULT_CONTACT_GROUP;
			ThemeWindow window = new ThemeWindow();
			window.Title = data.AskerName;
			window.Content = confirm;
			window.Show();
		}
	}
}
