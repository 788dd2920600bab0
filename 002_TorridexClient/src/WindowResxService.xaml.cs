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
        }

        private void ChamberChannelMoveDown()
        {
        }

        private void ChangeChamberChannelSort(Torridex.Service.Data.ChamberChannel cc)
        {
        }

        private void MenuMoveUp_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ChamberChannelMoveUp()
        {
        }

        private void MenuChannelSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MenuUnsubscribeChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MenuDeleteChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MenuSubscribeChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ChamberChannelItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }

        private void MenuChangeChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Static so that code outside a list item can start a channel switch; the DependencyObject
        /// supplies a visual context.
        /// </summary>
        public static void ChangeChamberChannel(Torridex.Service.Data.ChamberChannel chamberChannel, int chamberId, DependencyObject dependencyObject)
        {
        }

        private static void AddChangingChamberId(int chamberId)
        {
        }

        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can clear a chamber's
        /// pending-change mark.
        /// </summary>
        internal static void RemoveChangingChamberId(int chamberId)
        {
        }

        /// <summary>
        /// The overload without a password serves channels that need none.
        /// </summary>
        private static void SendChangeChamberChannel(int chamberId, int channelId, string password)
        {
        }

        private static void SendChangeChamberChannel(int chamberId, int channelId)
        {
        }

        private void MenuCreateChannel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ChamberChannelItem_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
