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

		private void ButtonCancel_Click(object sender, RoutedEventArgs e) {

			this.Visibility = Visibility.Collapsed;
		}
		/// <summary>
		/// Show takes no further action once both checks pass.
		/// </summary>
		private void ButtonOk_Click(object sender, RoutedEventArgs e) {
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
		}

		public AddContactRequest() {
			this.InitializeComponent();
		}

		#region IWindowContent 成员

		public void LoadContent() {
		}
		public void UnloadContent() {
		}

		#endregion
	}
}
