/*
 * Opens a modal single-line text editor in a ThemeWindow and hands the edited text back through a
 * callback. Show builds the editor, keeps it in the static Instance, fills in the label and text,
 * and then blocks in ShowDialog. LoadContent focuses the text box and selects its contents. OK or
 * Enter passes the text to Callback and closes the window; Cancel or Esc runs CancelHandler and
 * closes it. Closing always goes through Instance, so it acts on the editor that was shown most
 * recently.
 */
namespace Torridex.Client {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// LineEditor.xaml 的交互逻辑
    /// </summary>
    public partial class LineEditor : UserControl, IWindowContent {

        /// <summary>
        /// The static Show and Close share this field, and each call to Show overwrites it.
        /// </summary>
        public static LineEditor Instance;

        /// <summary>
        /// 回调函数
        /// </summary>
        public Action<object> Callback { get; set; }
        /// <summary>
        /// 取消函数处理器
        /// </summary>
        public Action CancelHandler { get; set; }
        /// <summary>
        /// 回调状态
        /// </summary>
        public object CallbackState { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public LineEditor() {
            this.InitializeComponent();
        }

        /// <summary>
        /// 按键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LineContent_KeyDown(object sender, KeyEventArgs e) {
            // 回车确定，Esc 取消
            if (e.Key == Key.Enter)
                ButtonOk_Click(null, null);
            else if (e.Key == Key.Escape)
                ButtonCancel_Click(null, null);
        }

        #region 公共接口
        /// <summary>
        /// 应用
        /// </summary>
        private void Apply() {
            // 回调收到编辑后的文字
            this.CallbackState = this.LineContent.Text;
            // Callback is optional; when it is not set, the text is kept only in CallbackState.
            if (this.Callback != null)
                this.Callback(this.CallbackState);
        }

        /// <summary>
        /// 取消按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
            // Show does not set CancelHandler, so this runs only if it has been assigned on the
            // instance.
            if (this.CancelHandler != null)
                this.CancelHandler();
            Close();
        }
        /// <summary>
        /// 确定按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOk_Click(object sender, RoutedEventArgs e) {
            // The callback runs while the window is still open, before Close removes the editor.
            Apply();
            Close();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private static void Close() {
            ((ThemeWindow)Instance.Parent).CloseWindow(Instance);
        }

        /// <summary>
        /// 函数方式弹出编辑器
        /// </summary>
        /// <param name="title"></param>
        /// <param name="lineTitle"></param>
        /// <param name="lineContent"></param>
        /// <param name="callback"></param>
        public static void Show(string title, string lineTitle, string lineContent, Action<object> callback) {
            Instance = new LineEditor { Callback = callback };
            Instance.LineTitle.Text = lineTitle;
            Instance.LineContent.Text = lineContent;

            ThemeWindow window = new ThemeWindow { Content = Instance, Title = title };
            ThemeWindow.ChangeShape(Instance, window);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The editor is handed to the window before ShowDialog, which does not return until
            // the window closes.
            window.ShowWindow(Instance);
            window.ShowDialog();
        }

        /// <summary>
        /// 接口
        /// </summary>
        public void LoadContent() {
            // The text is focused and selected so that typing replaces the initial text at once.
            this.LineContent.Focus();
            this.LineContent.SelectAll();
        }

        /// <summary>
        /// 接口
        /// </summary>
        public void UnloadContent() {
        }
        #endregion
    }
}
