/*
 * Tray popup control that shows the online status, close-sound option and sign-out button only
 * while NotifyIconPopup.Instance has a current member. Its click handlers act on the message
 * window, the connection or the settings, then hide the popup through HideAtClose. A status picked
 * in EditStatus, directly or through the tray menu built by GetIconMenuItem, is copied to
 * LoginAccount.Instance and saved.
 */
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
            // Runs only at construction, so the panels do not follow a later sign-in or sign-out
            // unless SetStatusPanel is called again.
            SetStatusPanel();
        }

        /// <summary>
        /// 放进托盘弹出面板的内容。
        /// </summary>
        public UIElement GetPanel() {
            return this;
        }

        /// <summary>
        /// 按登录状态显示状态、声音和注销；登录后取帐户的状态和声音设置。
        /// </summary>
        public void SetStatusPanel() {
            var signedIn = NotifyIconPopup.Instance.CurrentMember != null;
            StatusPanel.Visibility = signedIn ? Visibility.Visible : Visibility.Collapsed;
            SettingsPanel.Visibility = signedIn ? Visibility.Visible : Visibility.Collapsed;
            ButtonClose.Visibility = signedIn ? Visibility.Visible : Visibility.Collapsed;
            if (signedIn) {
                EditStatus.Status = LoginAccount.Instance.Status;
                // With no personal settings loaded, the box is shown unchecked.
                CheckCloseSound.IsChecked = AppData.PersonalSettings != null && AppData.PersonalSettings.CloseSound;
            }
        }

        /// <summary>
        /// 托盘菜单里的在线状态（连接时才有）。
        /// </summary>
        public MenuItem GetIconMenuItem() {
            var menu = new MenuItem() { Header = "在线状态" };
            for (int i = 0; i < EditStatus.Items.Count; i++) {
                // A per-pass copy, because the for variable is shared by every lambda; e.g. the
                // third item must set index 2, not the final loop count.
                var index = i;
                // IsChecked is taken when the menu is built and is not updated afterwards.
                var item = new MenuItem() { Header = EditStatus.Items[i], IsChecked = EditStatus.SelectedIndex == i };
                // Setting SelectedIndex raises EditStatus_SelectionChanged, which stores and saves
                // the status.
                item.Click += (sender, e) => EditStatus.SelectedIndex = index;
                menu.Items.Add(item);
            }
            return menu;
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
            NotifyIconPopup.Instance.HideAtClose();
        }

        private void ButtonOpen_Click(object sender, RoutedEventArgs e) {
            UIBehavior.OpenMessageWindow();

            Close();
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e) {
            // 登录窗口
            if (Net.Current != null) {
                // With no connection object only the sign-out is skipped; the main window is still
                // cancelled and the popup hidden.
                Net.Current.Signout();
            }
            MainWindow.Instance.Cancel();
            
            Close();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            var checkbox = (CheckBox)sender;
            if (AppData.PersonalSettings != null) {
                // An indeterminate (null) check state counts as false; with no settings loaded,
                // the click is not kept.
                AppData.PersonalSettings.CloseSound = checkbox.IsChecked == true;
                AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
            }
        }

        private void EditStatus_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Status changes before login are ignored, since there is no account to save them to.
            if (NotifyIconPopup.Instance.CurrentMember == null) {
                return;
            }
            // The shared account gets the new status before it is sent and saved.
            LoginAccount.Instance.Status = EditStatus.Status;
            UIBehavior.UpdateAccountStatus();
            UIBehavior.SaveCurrentAccount();
        }

        #endregion
    }
}
