/*
 * A search control, hosted in a ThemeWindow, with one tab for contacts and one for chambers.
 * Search buttons send requests through Net.Current. The replies come back through the SetResult
 * overloads on the static Instance, which LoadContent sets and UnloadContent clears. SetResult
 * hides the edit panel and shows the result grid, and the return buttons swap the two back. From a
 * result grid the user can open a profile, add a contact or enter the selected chamber.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ContactSearch : UserControl, IWindowContent
    {
        /// <summary>
        /// Never assigned in the code shown, so AddedContacts returns null until something sets the
        /// field.
        /// </summary>
        private HashSet<int> _addedContacts;

        public HashSet<int> AddedContacts
        {
            get { return _addedContacts; }
        }

        private ChamberView _chamberView;

        /// <summary>
        /// Written on every enter click, including null when no row is selected.
        /// </summary>
        public ChamberView SelectedChamberView
        {
            get { return _chamberView; }
            // Only this control can change the selected hall; outside code reads it.
            private set { _chamberView = value; }
        }

        /// <summary>
        /// The open search, set while its window shows; the search reply fills it.
        /// </summary>
        public static ContactSearch Instance;

		#region 构造

		public ContactSearch()
		{
			InitializeComponent();
		}

		#endregion 构造

		#region 事件

		private void ButtonContactProfile_Click(object sender, RoutedEventArgs e)
		{
			// 资料由服务器返回后打开
			ContactSearchResponse csr = DataGridContact.SelectedItem as ContactSearchResponse;
			// With no row selected, no request is sent.
			if (csr != null)
				Net.Current.GetContactProfile(csr.Id);
		}

		private void ButtonEnterChamber_Click(object sender, RoutedEventArgs e)
		{
			// Assigned before the null check, so a click with nothing selected clears the earlier
			// choice.
			SelectedChamberView = DataGridChamber.SelectedItem as ChamberView;
			if (SelectedChamberView != null)
				Net.Current.EnterChamber(SelectedChamberView.ID);
		}

		private void ButtonReturnChamberSearch_Click(object sender, RoutedEventArgs e)
		{
			// The grid keeps its old items, so going back to the results would show them again.
			ChamberSearchReulstPanel.Visibility = Visibility.Collapsed;
			ChamberSearchEditPanel.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// 按名称查找展厅：回复交给展厅标签（SetResult）。
		/// </summary>
		private void ButtonSearchChamber_Click(object sender, RoutedEventArgs e)
		{
			Net.Current.ChamberSearch(new ChamberSearchRequest() { Name = EditChamberName.Text });
		}

		private void ContactSearch_Loaded(object sender, RoutedEventArgs e)
		{
			EditName.Focus();
		}

		private void ButtonAddContact_Click(object sender, RoutedEventArgs e)
		{
			ContactSearchResponse csr = DataGridContact.SelectedItem as ContactSearchResponse;
			if (csr != null)
				AddContactRequest.Show(csr);
		}

		private void ButtonReturnContactSearch_Click(object sender, RoutedEventArgs e)
		{
			ContactSearchReulstPanel.Visibility = Visibility.Collapsed;
			ContactSearchEditPanel.Visibility = Visibility.Visible;
		}

		private void ButtonSearch_Click(object sender, RoutedEventArgs e)
		{
			// If parsing fails, id stays 0; for example, "abc" or an empty box both send Id 0.
			int id;
			int.TryParse(EditId.Text, out id);
			// Name and email are sent as typed, empty strings included.
			Net.Current.ContactSearch(new ContactSearchRequest() { Id = id, Name = EditName.Text, EmailAddress = EditEmailAddress.Text });
		}

    	#endregion 事件

		#region 方法

		/// <summary>
		/// Overload taking hall results; the one below takes contact results, and the argument's
		/// list type picks which runs.
		/// </summary>
		public void SetResult(List<ChamberView> resultList)
		{
			// An empty list still switches to the result panel, which then shows an empty grid.
			DataGridChamber.ItemsSource = resultList;
			ChamberSearchEditPanel.Visibility = Visibility.Collapsed;
			ChamberSearchReulstPanel.Visibility = Visibility.Visible;
		}

		public void SetResult(List<ContactSearchResponse> resultList)
		{
			DataGridContact.ItemsSource = resultList;
			ContactSearchEditPanel.Visibility = Visibility.Collapsed;
			ContactSearchReulstPanel.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// 在主题窗口中打开查找（chamber：打开在展厅标签上）。
		/// </summary>
		public static void Show(bool chamber = false)
		{
			// Each call makes a new control and window, so Instance points to whichever search
			// loaded its content last.
			ContactSearch search = new ContactSearch();
			// The tab is chosen before the window is shown, so the control opens on that tab.
			search.TabItemChamber.IsSelected = chamber;
			ThemeWindow window = new ThemeWindow();
			window.ShowWindow(search);
			window.Show();
		}

		#endregion 方法

		#region 接口

		public void LoadContent()
		{
			Instance = this;
		}

		public void UnloadContent()
		{
			// Until the next LoadContent, Instance is null, so reply handling must check it before
			// calling SetResult.
			Instance = null;
		}

		#endregion 接口
	}
}
