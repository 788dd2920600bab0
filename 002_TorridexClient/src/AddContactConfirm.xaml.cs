namespace Torridex.Client {
	using System.Windows;
	using System.Windows.Media.Animation;
	using Torridex.Service.Data;

	public partial class AddContactConfirm {
		/// <summary>
		/// Step one allows or refuses the request; step two collects a comment and a group name.
		/// </summary>
		public AddContactConfirm() {
			InitializeComponent();
		}
		
		private void ButtonOk_Click(object sender, RoutedEventArgs e) {
		}
		private void ButtonRefuse_Click(object sender, RoutedEventArgs e) {
		}
		private void ButtonAllow_Click(object sender, RoutedEventArgs e) {
		}
	}
}
