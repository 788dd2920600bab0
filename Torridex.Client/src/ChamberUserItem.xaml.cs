/*
 * A row control for one user in a chamber's user list, with a context menu of contact and role
 * actions. On Loaded it caches the row's user from its own DataContext and the chamber from the
 * hosting window's DataContext. Both fields must be set before the menu opens or a click runs,
 * because every handler reads them. Opening the menu enables items by comparing the viewer's
 * chamber role with the row user's role. Each click sends one request through Net.Current and
 * changes nothing locally.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ChamberUserItem : UserControl
    {
        /// <summary>
        /// Set when the row loads: the row's user and the window's chamber data.
        /// </summary>
        private ChamberUserView _chamberUserView;

        private ChamberData _chamberData;

		#region 构造

		public ChamberUserItem()
		{
			InitializeComponent();
			AddMenuHandler();
		}

		#endregion 构造

        #region 事件处理

		private void ChamberUserItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// 按自己的身份和对方的身份：拥有者可设管理员，拥有者、管理员可设成员、频道管理员和踢人；对自己、对拥有者不可
			short own = _chamberData.ChamberPersonalData == null ? (short)ChamberUserRole.Visitor : _chamberData.ChamberPersonalData.Role;
			// Example: a viewer who is Manager opens the menu on a Member. other and manager are
			// both true, so Unset member, Set channel manager and Kick are enabled. Set manager
			// stays disabled because own is not Creator. A viewer with no ChamberPersonalData
			// counts as Visitor, so manager is false.
			short role = _chamberUserView.Role;
			// other is false for the viewer's own row and for the Creator's row, so no role or
			// kick item can target either.
			bool other = _chamberUserView.ID != Manager.m.LoginAccount.Id && role != (short)ChamberUserRole.Creator;
			bool manager = other && (own == (short)ChamberUserRole.Creator || own == (short)ChamberUserRole.Manager);
			// Adding a contact depends only on the row not being the viewer, not on any role.
			MenuAddContact.IsEnabled = _chamberUserView.ID != Manager.m.LoginAccount.Id;
			MenuSetChamberMember.IsEnabled = manager && role == (short)ChamberUserRole.Visitor;
			MenuUnsetChamberMember.IsEnabled = manager && role == (short)ChamberUserRole.Member;
			MenuSetChamberChannelManager.IsEnabled = manager && role == (short)ChamberUserRole.Member;
			MenuUnsetChamberChannelManager.IsEnabled = manager && role == (short)ChamberUserRole.ChannelManager;
			// Promotion to manager starts only from Member, so a Visitor must first be made a
			// member.
			MenuSetChamberManager.IsEnabled = other && own == (short)ChamberUserRole.Creator && role == (short)ChamberUserRole.Member;
			MenuUnsetChamberManager.IsEnabled = other && own == (short)ChamberUserRole.Creator && role == (short)ChamberUserRole.Manager;
			MenuKick.IsEnabled = manager;
		}

		private void ChamberUserItem_Loaded(object sender, RoutedEventArgs e)
		{
			// 用户取自行的数据，聊天室的数据取自窗口
			_chamberUserView = (ChamberUserView)DataContext;
			// The row must sit inside a window whose DataContext is ChamberData; otherwise this
			// line throws.
			_chamberData = (ChamberData)Window.GetWindow(this).DataContext;
		}

		/// <summary>
		/// The waiter entry is written before the request is sent, so it is already in place when
		/// the reply arrives.
		/// </summary>
		private void MenuContactProfile_Click(object sender, RoutedEventArgs e)
		{
			// 自己的一行：回复到达后打开自己的资料（ContactPersonalProfile），如个人面板的头像
			if (_chamberUserView.ID == LoginAccount.Instance.Id)
				GlobalDataSingleton.GetInstance().Waiters[MessageCode.GetContactProfile] = new[] { LoginAccount.Instance.Id };
			Net.Current.GetContactProfile(_chamberUserView.ID);
		}

		/// <summary>
		/// Sends the same profile request as the profile item.
		/// </summary>
		private void MenuGetContactChamber_Click(object sender, RoutedEventArgs e)
		{
			// 资料的回复带着对方所在的展厅
			MenuContactProfile_Click(sender, e);
		}

		private void MenuAddContact_Click(object sender, RoutedEventArgs e)
		{
			// Builds a search-result object from the row so that adding a contact reuses the
			// dialog the contact search uses.
			AddContactRequest.Show(new ContactSearchResponse { Id = _chamberUserView.ID, Name = _chamberUserView.Name });
		}

		private void MenuSetChamberMember_Click(object sender, RoutedEventArgs e)
		{
			Net.Current.AddChamberRole(_chamberData.Id, _chamberData.ChannelId, _chamberUserView.ID, ChamberUserRole.Member);
		}

		private void MenuSetChamberManager_Click(object sender, RoutedEventArgs e)
		{
			Net.Current.AddChamberRole(_chamberData.Id, _chamberData.ChannelId, _chamberUserView.ID, ChamberUserRole.Manager);
		}

		private void MenuSetChamberChannelManager_Click(object sender, RoutedEventArgs e)
		{
			Net.Current.AddChamberRole(_chamberData.Id, _chamberData.ChannelId, _chamberUserView.ID, ChamberUserRole.ChannelManager);
		}

		private void MenuUnsetChamberMember_Click(object sender, RoutedEventArgs e)
		{
			// All three unset handlers send the same request with no role. Only the menu state at
			// opening tells them apart.
			Net.Current.RemoveChamberRole(_chamberData.Id, _chamberData.ChannelId, _chamberUserView.ID);
		}

		private void MenuUnsetChamberManager_Click(object sender, RoutedEventArgs e)
		{
			Net.Current.RemoveChamberRole(_chamberData.Id, _chamberData.ChannelId, _chamberUserView.ID);
		}

		private void MenuUnsetChamberChannelManager_Click(object sender, RoutedEventArgs e)
		{
			Net.Current.RemoveChamberRole(_chamberData.Id, _chamberData.ChannelId, _chamberUserView.ID);
		}

		private void MenuKick_Click(object sender, RoutedEventArgs e)
		{
			// Unlike the role changes, a kick carries no channel id.
			Net.Current.ChamberKick(_chamberData.Id, _chamberUserView.ID);
		}
        #endregion 事件处理

        #region 方法
		/// <summary>
		/// The menu items in the XAML have no Click handlers, so the Menu..._Click methods run only
		/// once they are wired up at runtime.
		/// </summary>
		private void AddMenuHandler()
		{
			// Each constructor call subscribes once. A second call would send each request twice
			// per click.
			MenuContactProfile.Click += MenuContactProfile_Click;
			MenuGetContactChamber.Click += MenuGetContactChamber_Click;
			MenuAddContact.Click += MenuAddContact_Click;
			MenuSetChamberMember.Click += MenuSetChamberMember_Click;
			MenuSetChamberManager.Click += MenuSetChamberManager_Click;
			MenuSetChamberChannelManager.Click += MenuSetChamberChannelManager_Click;
			MenuUnsetChamberMember.Click += MenuUnsetChamberMember_Click;
			MenuUnsetChamberManager.Click += MenuUnsetChamberManager_Click;
			MenuUnsetChamberChannelManager.Click += MenuUnsetChamberChannelManager_Click;
			MenuKick.Click += MenuKick_Click;
		}
		#endregion 方法
    }
}
