namespace Torridex.Client {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// DateSelector.xaml 的交互逻辑
    /// </summary>
    public partial class DateSelector : UserControl {
        /// <summary>
        /// 从属于窗口
        /// </summary>
        ThemeWindow _host = null;
        /// <summary>
        /// 回调动作
        /// </summary>
        public Action<object> Callback { get; set; }
        /// <summary>
        /// 回调状态
        /// </summary>
        public object CallbackState { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public DateSelector() {
            this.InitializeComponent();
        }

        /// <summary>
        /// 选取器日期改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e) {
            // 选中日期后才能确定
            this.ButtonOk.IsEnabled = this.Calendar.SelectedDate.HasValue;
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DateSelector_Loaded(object sender, RoutedEventArgs e) {
            // The host window can only be found once the control sits in a window, so it is looked
            // up on Loaded rather than in the constructor; the button handlers depend on this
            // field being set.
            this._host = ThemeWindow.GetCurrentAccessWindow(this);
        }

        /// <summary>
        /// 取消按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            // Cancel closes the accessory panel without invoking Callback, so the caller gets no
            // result at all.
            this._host.CloseAccessoryPanel();
        }

        /// <summary>
        /// 确定按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e) {
            this.Apply();
        }

        #region 私有方法
        /// <summary>
        /// 应用
        /// </summary>
        private void Apply() {
            // The panel closes before the callback runs, so a callback that opens another
            // accessory panel is not closed by this step.
            this._host.CloseAccessoryPanel();

            // Callback is optional; it receives this selector itself, not a date, so the receiver
            // reads the chosen value from the control.
            if (this.Callback != null)
                this.Callback(this);
        }

        #endregion

        #region 公共接口
        /// <summary>
        /// 静态方式使用选取器
        /// </summary>
        /// <param name="date"></param>
        /// <param name="callback"></param>
        /// <param name="caller"></param>
        public static void Show(DateTime date, Action<object> callback, DependencyObject caller) {
            // 选取器作为调用者所在窗口的附属面板弹出，确定或取消时关闭
            DateSelector selector = new DateSelector { Callback = callback };
            selector.Calendar.SelectedDate = date;
            selector.Calendar.DisplayDate = date;

            ThemeWindow window = new ThemeWindow { Content = selector };
            ThemeWindow.ChangeShape(selector, window);
            window.Owner = caller == null ? null : Window.GetWindow(caller);
            window.WindowStartupLocation = window.Owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ShowInTaskbar = false;
            window.Show();
        }
        #endregion
    }
}
