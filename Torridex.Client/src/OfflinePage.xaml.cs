/*
 * Page shown while offline; its return button takes the start frame back to the previous page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Torridex.Client
{
    /// <summary>
    /// 离线时显示的信息页
    /// </summary>
    public partial class OfflinePage : Page
    {
        public OfflinePage()
        {
            InitializeComponent();
        }

        private void ButtonReturn_Click(object sender, RoutedEventArgs e)
        {
            StartFrame.Instance.GoBack();
        }
    }
}
