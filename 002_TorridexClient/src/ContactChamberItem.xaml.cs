using System.Windows;
using System.Windows.Controls;

using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ContactChamberItem : UserControl
    {
        /// <summary>
        /// Read by both menu handlers without a null check; the row's data (DataContext), taken
        /// when the row loads.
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
            _chamberView = DataContext as ChamberView;
        }
        #endregion
    }
}
