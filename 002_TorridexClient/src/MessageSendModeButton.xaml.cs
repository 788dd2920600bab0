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
            // handlers below run only if attached from code.
            this.InitializeComponent();
        }

        /// <summary>
        /// 复位
        /// </summary>
        private void Reset() {
        }

        /// <summary>
        /// Enter模式点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MenuItemEnterMode_Click(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Ctrl+Enter模式点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MenuItemCtrlEnterMode_Click(object sender, RoutedEventArgs e) {
        }
        #endregion
    }
}
