namespace Torridex.Client
{
    using System.Media;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class NotifyIconPopupContent : UserControl
    {
        #region ^method

        /// <summary>
        /// Constructor.
        /// 构造函数
        /// </summary>
        public NotifyIconPopupContent() {
            InitializeComponent();
        }

        #endregion

        #region !event

        private void ButtonCloseOthers_Click(object sender, RoutedEventArgs e) {
            // With no message window, or a hidden one, the popup stays open and nothing happens.
            if (MessageWindow.Instance == null) {
                return;
            }
            else if (!MessageWindow.Instance.IsVisible) {
                return;
            }
            var mw = MessageWindow.Instance;
            mw.Close();
            Close();
            
        }

        private void Close() {
            // Only closes when this control sits directly in a Popup; otherwise it does nothing.
            var popup = Parent as Popup;
            if (popup != null) {
                popup.IsOpen = false;
            }
        }

        private void ButtonOpen_Click(object sender, RoutedEventArgs e) {
            UIBehavior.OpenMessageWindow();

            Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            // 登录窗口
            Client.Instance.ShowLoginWindow();
            
            Close();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            var checkbox = (CheckBox)sender;
            checkbox.IsChecked = checkbox.IsChecked == false;
        }

        private void EditStatus_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Status changes before login are ignored, since there is no account to save them to.
            if (Client.Instance.Account == null) {
                return;
            }
            UIBehavior.UpdateAccountStatus();
            Client.Instance.SaveCurrentAccount();
        }

        #endregion
    }
}
