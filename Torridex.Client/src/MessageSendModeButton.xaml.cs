namespace Torridex.Client {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// MessageSendModeButton.xaml 的交互逻辑
    /// </summary>
    public partial class MessageSendModeButton : UserControl {

        #region 函数和例程
        /// <summary>
        /// 初始化
        /// </summary>
        public MessageSendModeButton() {
            // The markup gives the Enter and Ctrl+Enter menu items no Click wiring, so the static
            // handlers below are attached here; the button opens the menu.
            this.InitializeComponent();
            MenuItemEnterMode.Click += MenuItemEnterMode_Click;
            MenuItemCtrlEnterMode.Click += MenuItemCtrlEnterMode_Click;
            ButtonMessageSendMode.Click += (sender, e) => {
                Reset();
                ContextMenuMessageSendMode.PlacementTarget = this;
                ContextMenuMessageSendMode.IsOpen = true;
            };
        }

        /// <summary>
        /// 复位
        /// </summary>
        private void Reset() {
            var mode = AppData.PersonalSettings == null ? MessageSendMode.Enter : AppData.PersonalSettings.MessageSendMode;
            MenuItemEnterMode.IsChecked = mode == MessageSendMode.Enter;
            MenuItemCtrlEnterMode.IsChecked = mode == MessageSendMode.CtrlEnter;
        }

        /// <summary>
        /// 记下发送键（帐户的个人设置）。
        /// </summary>
        private static void SetMode(MessageSendMode mode) {
            AppData.PersonalSettings.MessageSendMode = mode;
            if (Manager.m.HasLoginAccount)
                AppData.PersonalSettings.Save(PersonalSettings.GetPath(LoginAccount.Instance.LoginName));
        }

        /// <summary>
        /// Enter模式点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MenuItemEnterMode_Click(object sender, RoutedEventArgs e) {
            SetMode(MessageSendMode.Enter);
        }

        /// <summary>
        /// Ctrl+Enter模式点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MenuItemCtrlEnterMode_Click(object sender, RoutedEventArgs e) {
            SetMode(MessageSendMode.CtrlEnter);
        }
        #endregion
    }
}
