using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Torridex.Renderer;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ChamberItem : UserControl
    {
        /// <summary>
        /// Read by every handler, including the Loaded handler, without a null check, so it must be
        /// set before the item loads.
        /// </summary>
        ChamberView _chamberView;

        #region IWM TD

        public ChamberItem()
        {
            InitializeComponent();
        }

        private void MenuDisjoinChamber_Click(object sender, RoutedEventArgs e)
        {
            DataGateway.Chamber.DisjoinChamber(_chamberView.Id, CurrentUser.Instance.DbId);
        }

        private void MenuChamberProfile_Click(object sender, RoutedEventArgs e)
        {
            ThemeWindow.Instance.HomeDisplayer.ShowChamberProfileDisplayer(_chamberView);
        }

        private void MenuDisbandChamber_Click(object sender, RoutedEventArgs e)
        {
            DataGateway.Chamber.DisbandChamber(_chamberView.Id, CurrentUser.Instance.DbId);
        }

        private void MenuEnterChamber_Click(object sender, RoutedEventArgs e)
        {
            ChamberViewer.Instance.ChamberListPanel.BrowseChamberDetail(_chamberView.Id);
        }

        /// <summary>
        /// Decides which menu items show: the creator sees disband and delete, a member sees leave,
        /// and anyone else sees neither.
        /// </summary>
        private void ChamberItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (_chamberView.CreaterDbId == CurrentUser.Instance.DbId)
            {
                // For the creator the leave item is relabelled and still calls DisjoinChamber with
                // the creator's id.
                MenuDisjoinChamber.Header = "删除";
                MenuDisbandChamber.Visibility = System.Windows.Visibility.Visible;

                MenuDisjoinChamber.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // The predicate that always returns true makes FindAll copy every entry, and Any
                // then matches on the chamber group id.
                bool isSelfMember = DataGateway.Base.ChamberDatas.FindAll(a => { return true; }).Any(a => a.ChamberGroup.Id == _chamberView.Id);

                if (isSelfMember)
                {
                    MenuDisbandChamber.Visibility = System.Windows.Visibility.Collapsed;

                    MenuDisjoinChamber.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    MenuDisbandChamber.Visibility = System.Windows.Visibility.Collapsed;

                    MenuDisjoinChamber.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        #endregion
    }
}
