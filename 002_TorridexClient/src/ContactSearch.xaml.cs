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

        public ChamberView SelectedChamberView
        {
            get { return _chamberView; }
            // Only this control can change the selected hall; outside code reads it.
            private set { _chamberView = value; }
        }

        /// <summary>
        /// Static and never set here; whoever creates the control must assign it before others read
        /// it.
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
		}

		private void ButtonEnterChamber_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ButtonReturnChamberSearch_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ButtonSearchChamber_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ContactSearch_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void ButtonAddContact_Click(object sender, RoutedEventArgs e)
		{

		}

		private void ButtonReturnContactSearch_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ButtonSearch_Click(object sender, RoutedEventArgs e)
		{
		}

    	#endregion 事件

		#region 方法

		/// <summary>
		/// Overload taking hall results; the one below takes contact results, and the argument's
		/// list type picks which runs.
		/// </summary>
		public void SetResult(List<ChamberView> resultList)
		{
		}

		public void SetResult(List<ContactSearchResponse> resultList)
		{
		}

		#endregion 方法

		#region 接口

		public void LoadContent()
		{
		}

		public void UnloadContent()
		{
		}

		#endregion 接口
	}
}
