using System.Windows;
using System.Windows.Controls;

using Torridex.Renderer;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class ContactChamberItem : UserControl
    {
        /// <summary>
        /// Read by both menu handlers without a null check, so it must be set before either menu
        /// item is clicked.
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
            ThemeWindow.Instance.HomeDisplayer.ShowChamberProfileDisplayer(_chamberView);
        }

        /// <summary>
        /// Only the chamber id is passed; the list panel opens that chamber's detail from it.
        /// </summary>
        private void MenuEnterChamber_Click(object sender, RoutedEventArgs e)
        {
            ChamberViewer.Instance.ChamberListPanel.BrowseChamberDetail(_chamberView.Id);
        }

        private void ChamberItem_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
}
