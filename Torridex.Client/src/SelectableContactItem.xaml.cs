namespace Torridex.Client {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// SelectableContactItem.xaml 的交互逻辑
    /// </summary>
    public partial class SelectableContactItem : UserControl {

        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        public SelectableContactItem() {
            // This creates the check box and portrait image; the Loaded handler named in the
            // markup must keep its name and signature for the markup to compile.
            this.InitializeComponent();
        }
        #endregion

        #region 事件
        /// <summary>
        /// 载入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedContactItem_Loaded(object sender, RoutedEventArgs e) {
        }
        #endregion
    }
}
