/*
 * Backs one entry in a chamber's channel list. Its context menu switches channel, opens settings,
 * creates or deletes a channel, and swaps the entry with a neighbour. On Loaded it takes the
 * channel from its own DataContext and the chamber from its window's DataContext, and every
 * handler relies on those two fields being set by then. Channel switches go through the static
 * ChangeChamberChannel, which refuses a second switch while one is pending. It also looks up a
 * saved password, asks for one when a password channel has none, and then sends the request.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Torridex.Client
{
    public partial class ChamberChannelItem : UserControl
    {
        private Torridex.Service.Data.ChamberChannel _chamberChannel;
        private ChamberData _chamberData;
        /// <summary>
        /// Shared across all items and mutable from any instance; it records chamber ids whose
        /// channel change is under way.
        /// </summary>
        public static List<int> ChangingChamberIdList = new List<int>();

        public ChamberChannelItem()
        {
            InitializeComponent();
        }

        private void MenuMoveDown_Click(object sender, RoutedEventArgs e)
        {
            ChamberChannelMoveDown();
        }

        private void ChamberChannelMoveDown()
        {
            // Works on the order of the window's ChannelViewerSource. The last item has no lower
            // neighbour, so moving down does nothing there.
            int index = _chamberData.ChannelViewerSource.IndexOf(_chamberChannel);
            if (index < _chamberData.ChannelViewerSource.Count - 1)
                ChangeChamberChannelSort(_chamberData.ChannelViewerSource[index + 1]);
        }

        private void ChangeChamberChannelSort(Torridex.Service.Data.ChamberChannel cc)
        {
            // 两个频道交换次序（服务器不回复，本地随即交换）
            Net.Current.ChangeChamberChannelSort(_chamberChannel.ID, cc.ID);
            // The two SortID values are swapped rather than recomputed, so the set of sort numbers
            // stays the same. Example: values 3 and 4 become 4 and 3.
            int sortId = _chamberChannel.SortID;
            _chamberChannel.SortID = cc.SortID;
            cc.SortID = sortId;
            // Because the two items are adjacent, moving one into the other's index swaps them.
            // Example: moving index 2 to 3 shifts the neighbour up to 2.
            _chamberData.ChannelViewerSource.Move(_chamberData.ChannelViewerSource.IndexOf(_chamberChannel), _chamberData.ChannelViewerSource.IndexOf(cc));
        }

        private void MenuMoveUp_Click(object sender, RoutedEventArgs e)
        {
            ChamberChannelMoveUp();
        }

        private void ChamberChannelMoveUp()
        {
            int index = _chamberData.ChannelViewerSource.IndexOf(_chamberChannel);
            // The first item has no upper neighbour, so nothing happens there.
            if (index > 0)
                ChangeChamberChannelSort(_chamberData.ChannelViewerSource[index - 1]);
        }

        private void MenuChannelSettings_Click(object sender, RoutedEventArgs e)
        {
            ChamberChannelProfile.Show(_chamberChannel);
        }

        private void MenuUnsubscribeChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MenuDeleteChannel_Click(object sender, RoutedEventArgs e)
        {
            // Only sends the request; nothing local changes here.
            Net.Current.DeleteChamberChannel(_chamberData.Id, _chamberChannel.ID);
        }

        private void MenuSubscribeChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ChamberChannelItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // 进入别的频道人人可以；建立、删除、设置、排序要拥有者、管理员或频道管理员；订阅没有对应的请求
            var self = _chamberData.ChamberPersonalData;
            // Creator, Manager and ChannelManager count as managers. Without personal data there
            // are no manager rights.
            bool manager = self != null && (self.Role == (short)Torridex.Service.Data.ChamberUserRole.Creator || self.Role == (short)Torridex.Service.Data.ChamberUserRole.Manager || self.Role == (short)Torridex.Service.Data.ChamberUserRole.ChannelManager);
            // The channel already entered can't be switched to again.
            MenuChangeChannel.IsEnabled = !_chamberChannel.Entered;
            MenuCreateChannel.IsEnabled = MenuDeleteChannel.IsEnabled = MenuChannelSettings.IsEnabled = MenuMoveUp.IsEnabled = MenuMoveDown.IsEnabled = manager;
            MenuSubscribeChannel.Visibility = MenuUnsubscribeChannel.Visibility = Visibility.Collapsed;
        }

        private void MenuChangeChannel_Click(object sender, RoutedEventArgs e)
        {
            ChangeChamberChannel(_chamberChannel, _chamberData.Id, this);
        }

        /// <summary>
        /// Static so that code outside a list item can start a channel switch; the DependencyObject
        /// supplies a visual context.
        /// </summary>
        public static void ChangeChamberChannel(Torridex.Service.Data.ChamberChannel chamberChannel, int chamberId, DependencyObject dependencyObject)
        {
            // When a switch is already pending for this chamber, the call returns silently. The ID
            // leaves the list only through RemoveChangingChamberId.
            if (ChangingChamberIdList.Contains(chamberId))
                return;
            // 有密码的频道：用记下的密码，没有则先问
            Torridex.Service.Data.ChamberChannel saved;
            // The saved password comes from the local channel record keyed by channel ID. An empty
            // saved password counts as none.
            string password = ChamberChannelManager.GetInstance().ChamberChannels.TryGetValue(chamberChannel.ID, out saved) ? saved.Password : null;
            if (chamberChannel.Access == (int)Torridex.Service.Data.ChamberAccess.Password && string.IsNullOrEmpty(password))
            {
                // The chamber is marked pending only when the callback runs, not when the prompt
                // opens. The callback's state is used as the password string.
                PasswordConfirmer.Show(state => { AddChangingChamberId(chamberId); SendChangeChamberChannel(chamberId, chamberChannel.ID, (string)state); }, dependencyObject);
                return;
            }
            AddChangingChamberId(chamberId);
            // Channels whose Access isn't Password also take this path, and they send a saved
            // password if one exists.
            if (string.IsNullOrEmpty(password))
                SendChangeChamberChannel(chamberId, chamberChannel.ID);
            else
                SendChangeChamberChannel(chamberId, chamberChannel.ID, password);
        }

        private static void AddChangingChamberId(int chamberId)
        {
            ChangingChamberIdList.Add(chamberId);
        }

        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can clear a chamber's
        /// pending-change mark.
        /// </summary>
        internal static void RemoveChangingChamberId(int chamberId)
        {
            ChangingChamberIdList.Remove(chamberId);
        }

        /// <summary>
        /// The overload without a password serves channels that need none.
        /// </summary>
        private static void SendChangeChamberChannel(int chamberId, int channelId, string password)
        {
            // 回复到来时（CHANGE_CHAMBER_CHANNEL）进入成功的密码记入 CHAMBER_CHANNEL
            ChamberManager.ChannelPasswordList[channelId] = password;
            Net.Current.ChangeChamberChannel(chamberId, channelId, password);
        }

        private static void SendChangeChamberChannel(int chamberId, int channelId)
        {
            Net.Current.ChangeChamberChannel(chamberId, channelId, null);
        }

        private void MenuCreateChannel_Click(object sender, RoutedEventArgs e)
        {
            CreateChamberChannel.Show(_chamberData.Id);
        }

        private void ChamberChannelItem_Loaded(object sender, RoutedEventArgs e)
        {
            // 频道取自行的数据，聊天室的数据取自窗口
            _chamberChannel = (Torridex.Service.Data.ChamberChannel)DataContext;
            // The item must be hosted in a window whose DataContext is a ChamberData.
            _chamberData = (ChamberData)Window.GetWindow(this).DataContext;
            TextBlockName.Text = _chamberChannel.Name;
            // The converter is reused outside binding, with no parameter or culture.
            ToolTip = new ChamberChannelCommentConverter().Convert(_chamberChannel.Comment, typeof(string), null, null);
            // The marker shows only on the entered channel.
            CurrentChannelToken.Visibility = _chamberChannel.Entered ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
