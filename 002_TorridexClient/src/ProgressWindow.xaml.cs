using System;
using System.Windows;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public static ProgressWindow Instance;

        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示进度窗口
        /// </summary>
        /// <param name="text"></param>
        /// <param name="owner"></param>
        public static void Show(String text, Window owner)
        {
            // Queued on the dispatcher, so it can be called from any thread; the window appears
            // later, not on return.
            App.Current.BeginInvoke(() => {
                // While App.Context.IsRunning is set, no progress window is shown.
                if ( App.Context.IsRunning )
                    return;

                // Instance is replaced without closing an earlier one, so a second Show leaves the
                // first window open.
                App.Current.WindowManager.AddWindow( Instance = new ProgressWindow() { Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner }, owner );

                if ( App.AppConfiguration.CurrentTheme != null )
                    Instance.ProgressBar.Foreground = App.AppConfiguration.CurrentTheme.ProgressBarBrush;

                Instance.TextBlockInfo.Text = text;

                Instance.Show();
            });
        }
        
        /// <summary>
        /// 关闭进度窗口
        /// </summary>
        public static void CloseWindow()
        {
            App.Current.BeginInvoke(() =>
            {
                if ( App.Context.IsRunning )
                    return;

                // Safe to call repeatedly; after the first close Instance is null and later calls
                // do nothing.
                if (Instance != null)
                {
                    Instance.Close();
                    Instance = null;
                    
                    App.Current.MainWindow.Focus();
                }

            });
        }

        /// <summary>
        /// 设置进度条的百分比
        /// </summary>
        /// <param name="value"></param>
        public static void SetProgress(Double value)
        {
            App.Current.BeginInvoke(() =>
            {
                if ( App.Context.IsRunning )
                    return;

                if (Instance != null)
                {
                    // The bar's range is 0 to 100 as set in the XAML.
                    Instance.ProgressBar.Value = value;
                    // At 100 or more the bar turns indeterminate and stays that way for this
                    // window.
                    if(value >= 100)
                        Instance.ProgressBar.IsIndeterminate = true;
                }
            });
        }
    }
}
