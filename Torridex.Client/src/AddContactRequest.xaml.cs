namespace Torridex.Client {
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Torridex.Service;
	using Torridex.Service.Data;
	using MessageBox = System.Windows.MessageBox;

	/// <summary>
	/// AddContactRequest.xaml 的交互逻辑
	/// </summary>
	public partial class AddContactRequest : IWindowContent {
		public static Dictionary<int, AddContactRequest> InstanceList = new Dictionary<int, AddContactRequest>();

		private ContactSearchResponse _csrd;

		private void ButtonCancel_Click(object sender, RoutedEventArgs e) {

			ThemeWindow.GetCurrentAccessWindow(this).CloseWindow(this);
		}
		/// <summary>
		/// Sends the request with the verify message, the comment and the group the contact will
		/// have; the server's reply tells whether it was sent.
		/// </summary>
		private void ButtonOk_Click(object sender, RoutedEventArgs e) {
			Net.Current.AddContact(AddContactState.Request, new AddContactData {
				AskerId = LoginAccount.Instance.Id, AskerName = LoginAccount.Instance.NickName, AnswerId = _csrd.Id, AnswerName = _csrd.Name,
				VerifyMessage = EditVerifyMessage.Text, AskerComment = EditComment.Text, AskerGroupName = EditGroupName.Text });
			ThemeWindow.GetCurrentAccessWindow(this).CloseWindow(this);
		}

		/// <summary>
		/// Two checks come before a request: the user must have at least one group other than the
		/// ^陌生人^ group, and the contact must not already be in the list.
		/// </summary>
		public static void Show(ContactSearchResponse csrd) {

			// Find returns the first match in list order, or null when the only group is ^陌生人^.
			ContactGroup group = AppData.ContactList.FirstOrDefault(delegate(ContactGroup g) {
				return g.Name != "^陌生人^";
			});
			if (group == null) {
				MessageBox.Show(StringResources.Instance.Request2);
				return;
			}

			Contact c = GlobalDataSingleton.GetInstance().ContactList.Find(delegate(Contact i) {
				return csrd.Id == i.ID;
			});
			if (c != null) {
				MessageBox.Show(StringResources.Instance.Request3);
				return;
			}

			// Both checks passed: the request is written in a themed window, the first group preselected.
			AddContactRequest request = new AddContactRequest();
			request._csrd = csrd;
			request.EditGroupName.ItemsSource = AppData.ContactList.Where(g => g.Name != "^陌生人^").Select(g => g.Name).ToList();
			request.EditGroupName.SelectedItem = group.Name;
			InstanceList[csrd.Id] = request;
			ThemeWindow window = new ThemeWindow();
			window.ShowWindow(request);
			window.Show();
		}

		public AddContactRequest() {
			this.InitializeComponent();
		}

		#region IWindowContent 成员

		public void LoadContent() {
		}
		public void UnloadContent() {
			InstanceList.Remove(_csrd.Id);
		}

		#endregion
	}
}
