/*
 * Shows a modal themed message box with an OK button and, in double-button mode, a Cancel button.
 * Show builds a Confirmer, copies the text, mode and handlers onto it, wraps it in a ThemeWindow
 * sized from the measured text, and blocks in ShowDialog. By default this work is queued on the
 * application dispatcher, so the caller returns first. Loaded fills in the icon, colors and
 * captions, and each button runs its handler and then closes the hosting window through _host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Torridex.Service.Data;
using Torridex.Renderer;

namespace Torridex.Client
{
    public partial class Confirmer : UserControl
    {
        /// <summary>
        /// Set in InternalShow before ShowDialog, so the buttons can close the window.
        /// </summary>
        private ThemeWindow _host;

        /// <summary>
        /// Invoked by OK with CallbackState as its argument.
        /// </summary>
        public Action<object> Callback { get; set; }
        public Action CancelHandler { get; set; }
        public object CallbackState { get; set; }
        public ConfirmerMode Mode { get; set; }
 
        /// <summary>
        /// Copied into ConfirmContent when the control loads.
        /// </summary>
        public string Message { get; set; }

        public Confirmer()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Confirmer_Loaded);
        }

        public static void Show(string text, ConfirmerMode mode)
        {
            // Non-blocking form with no owner and no handlers.
            Show(text, mode, null, false);
        }

        public static void Show(string text, ConfirmerMode mode, Window owner, bool synchronous)
        {
            Show(text, mode, owner, synchronous, null, null);
        }

        /// <summary>
        /// OK runs callback (with null state) and Cancel runs cancelHandler before the dialog closes.
        /// </summary>
        public static void Show(string text, ConfirmerMode mode, Window owner, bool synchronous, Action<object> callback, Action cancelHandler)
        {
            // With synchronous true, the calling thread creates the window and blocks in
            // ShowDialog until the dialog closes, so it must be the UI thread.
            if (synchronous == true)
            {
                InternalShow(text, mode, owner, callback, cancelHandler);
            }
            else
            {
                // Otherwise BeginInvoke queues the dialog on the UI thread and Show returns at
                // once.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    InternalShow(text, mode, owner, callback, cancelHandler);
                }));
            }
        }

        private static void InternalShow(string text, ConfirmerMode mode, Window owner, Action<object> callback, Action cancelHandler)
        {
            Application.Current.Dispatcher.CheckAccess();

            Confirmer client = new Confirmer();
            client.Message = text;
            client.Mode = mode;
            client.Callback = callback;
            client.CancelHandler = cancelHandler;

            // Both modes make OK the default button, so Enter triggers OK, and neither button is
            // marked as cancel.
            if (client.Mode == ConfirmerMode.SingleButton)
            {
                client.ButtonCancel.IsDefault = false;
                client.ButtonCancel.IsCancel = false;
                client.ButtonOk.IsDefault = true;
                client.ButtonOk.IsCancel = false;
            }
            else if (client.Mode == ConfirmerMode.DoubleButton)
            {
                client.ButtonCancel.IsDefault = false;
                client.ButtonCancel.IsCancel = false;
                client.ButtonOk.IsDefault = true;
                client.ButtonOk.IsCancel = false;
            }

            ThemeWindow window = new ThemeWindow();
            window.Title = "系统提示";
            window.Width = client.ImageMark.Width + client.ImageMark.Margin.Left + client.ConfirmContent.ActualWidth + client.ConfirmContent.Margin.Left + client.ConfirmContent.Margin.Right + window.Border.Margin.Left + window.Border.Margin.Right + window.Border.BorderThickness.Left + window.Border.BorderThickness.Right + 6;
            window.Height = client.ActualHeight + window.TitlePanel.ActualHeight;

            // Width comes from the measured text: a message measuring 300 px against a sample
            // measuring 180 px gives 300 + 150 = 450, then it is capped at the work area width.
            TextBlock block = new TextBlock();
            block.FontWeight = FontWeights.Normal;
            block.Text = text;
            // The block is not in a window, so its width is measured here (ActualWidth stays 0).
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double width = block.DesiredSize.Width;

            // The fixed sample text sets a minimum width for short messages.
            block.Text = "示例名称(portal.example)";
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            width = width > block.DesiredSize.Width ? width : block.DesiredSize.Width;

            window.Width = width + 150;

            if (window.Width > SystemParameters.WorkArea.Width)
                window.Width = SystemParameters.WorkArea.Width;

            window.Owner = owner;
            window.Content = client;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;
            window.ShowIcon = false;
            window.ShowMaxBox = false;
            window.ShowMinBox = false;
            // Height follows the content while the width stays as computed.
            window.SizeToContent = SizeToContent.Height;
            // Assigned before ShowDialog, which does not return until the window closes.
            client._host = window;
            window.ShowDialog();
        }

        #region -- 事件处理 --
        /// <summary>
        /// Cancel stays hidden unless Mode is DoubleButton, so any other value, such as an
        /// out-of-range int cast by a caller, shows only OK.
        /// </summary>
        void Confirmer_Loaded(object sender, RoutedEventArgs e)
        {
            BrushConverter convert = new BrushConverter();
            this.ImageMark.Source = new BitmapImage(new Uri("pack://application:,,,/Torridex.Client;component/Resources/qicon.png"));
            this.ConfirmContent.FontWeight = FontWeights.Normal;
            this.ConfirmContent.Foreground = (Brush)convert.ConvertFromString("#667891");
            this.ConfirmContent.Text = this.Message;
        
            this.CheckBoxOption.Visibility = Visibility.Collapsed;
            this.CheckBoxOption.Content = "本次登录不再提示";
            this.CheckBoxOption.Foreground = (Brush)convert.ConvertFromString("#667891");
   

            this.ButtonCancel.Content = "取消";
            this.ButtonCancel.Visibility = Visibility.Collapsed;
            this.ButtonCancel.Foreground = (Brush)convert.ConvertFromString("#3c658d");
         

            this.ButtonOk.Content = "确认";
            this.ButtonOk.Foreground = (Brush)convert.ConvertFromString("#3c658d");
           

            if (this.Mode == ConfirmerMode.DoubleButton)
            {
                this.ButtonCancel.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region -- 按钮事件 --
        /// <summary>
        /// The handler runs while the dialog is still open; closing the host then lets ShowDialog
        /// return.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.CancelHandler != null)
                this.CancelHandler();

            if (_host != null)
                _host.Close();
        }

        /// <summary>
        /// Same order as Cancel: callback first, then close.
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (this.Callback != null)
                this.Callback(this.CallbackState);

            if (_host != null)
                _host.Close();
        }
        #endregion
    }
    /// <summary>
    /// SingleButton is 0 and DoubleButton is 1, which are the values a caller gets when casting an
    /// int.
    /// </summary>
    public enum ConfirmerMode
    {
        /// <summary>
        /// 单按钮模式
        /// </summary>
        SingleButton,

        /// <summary>
        /// 双按钮模式
        /// </summary>
        DoubleButton,
    }
}
