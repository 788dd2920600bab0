using System.Windows;
using System.Windows.Controls;

using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ContactChamberItem : UserControl
    {
        /// <summary>
        /// The row's chamber, taken from its DataContext when the item loads.
        /// </summary>
        ChamberView _chamberView;

        #region IWM TD

        public ContactChamberItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the whole chamber view to the home displayer's profile screen.
        /// </summary>
        private void MenuChamberProfile_Click(object sender, RoutedEventArgs e)
        {
            ChamberProfile.Show(_chamberView);
        }

        /// <summary>
        /// Only the chamber id is passed; the server's reply to EnterChamber opens the chamber.
        /// </summary>
        private void MenuEnterChamber_Click(object sender, RoutedEventArgs e)
        {
            Net.Current.EnterChamber(_chamberView.ID);
        }

        private void ChamberItem_Loaded(object sender, RoutedEventArgs e)
        {
            // 行的数据即其展厅
            _chamberView = (ChamberView)DataContext;
        }
        #endregion
    }
}
