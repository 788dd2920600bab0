/*
 * Code-behind for a user control. The constructor builds the XAML-defined content, then attaches a
 * Loaded handler whose body is empty, so loading runs no extra code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 联系人块
    /// </summary>
    public partial class SelectableChamberBlacklistItem : UserControl
    {
        public SelectableChamberBlacklistItem()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SelectedContactItem_Loaded);
        }

        private void SelectedContactItem_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
