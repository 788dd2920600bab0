/*
 * A chamber list row whose context menu sends enter, leave, disband or profile actions for the
 * ChamberView bound as its DataContext. On Loaded it caches that view and chooses which entries
 * show. The creator, whose AccountID matches the logged-in account, gets disband plus a relabelled
 * leave entry, other members get only leave, and visitors get neither. The click handlers use the
 * cached view, so they depend on Loaded having run first.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ChamberItem : UserControl
    {
        /// <summary>
        /// The row's chamber, taken from its DataContext when the item loads.
        /// </summary>
        ChamberView _chamberView;

        #region IWM TD

        public ChamberItem()
        {
            InitializeComponent();
        }

        private void MenuDisjoinChamber_Click(object sender, RoutedEventArgs e)
        {
            // Serves both the creator's relabelled entry and a member's leave entry.
            Net.Current.DisjoinChamber(_chamberView.ID);
            // 退出没有回复：重新取展厅列表
            Net.Current.GetChamberList();
        }

        private void MenuChamberProfile_Click(object sender, RoutedEventArgs e)
        {
            ChamberProfile.Show(_chamberView);
        }

        private void MenuDisbandChamber_Click(object sender, RoutedEventArgs e)
        {
            // Reachable only when Loaded found the account ids equal; unlike leaving, no list
            // refresh follows.
            Net.Current.DisbandChamber(_chamberView.ID);
        }

        private void MenuEnterChamber_Click(object sender, RoutedEventArgs e)
        {
            Net.Current.EnterChamber(_chamberView.ID);
        }

        private void ChamberItem_Loaded(object sender, RoutedEventArgs e)
        {
            // 行的数据即其展厅
            _chamberView = (ChamberView)DataContext;
            // Example: AccountID 42 and login Id 42 take this creator branch; any other id falls
            // to the role check.
            if (_chamberView.AccountID == Manager.m.LoginAccount.Id)
            {
                // For the creator the leave item is relabelled and still calls DisjoinChamber.
                MenuDisjoinChamber.Header = "删除";
                // Every branch sets both entries explicitly, so the result does not depend on
                // their initial visibility.
                MenuDisbandChamber.Visibility = System.Windows.Visibility.Visible;

                MenuDisjoinChamber.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // The view carries the own role in the chamber; a visitor is not a member.
                bool isSelfMember = (ChamberUserRole)_chamberView.Role != ChamberUserRole.Visitor;

                // Example: the Visitor role gives false, so both the leave and disband entries
                // collapse.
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
