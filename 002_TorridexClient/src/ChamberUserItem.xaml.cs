using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ChamberUserItem : UserControl
    {
        /// <summary>
        /// Both fields stay null in the code shown; handlers that use them must check first.
        /// </summary>
        private ChamberUserView _chamberUserView;

        private ChamberData _chamberData;

		#region 构造

		public ChamberUserItem()
		{
			InitializeComponent();
		}

		#endregion 构造

        #region 事件处理

		private void ChamberUserItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
		}

		private void ChamberUserItem_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void MenuContactProfile_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuGetContactChamber_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuAddContact_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuSetChamberMember_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuSetChamberManager_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuSetChamberChannelManager_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuUnsetChamberMember_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuUnsetChamberManager_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuUnsetChamberChannelManager_Click(object sender, RoutedEventArgs e)
		{
		}

		private void MenuKick_Click(object sender, RoutedEventArgs e)
		{
		}
        #endregion 事件处理

        #region 方法
		/// <summary>
		/// The menu items in the XAML have no Click handlers, so the Menu..._Click methods run only
		/// once they are wired up at runtime.
		/// </summary>
		private void AddMenuHandler()
		{
		}
		#endregion 方法
    }
}
