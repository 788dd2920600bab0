/*
 * Shows one progress window over an owner window through static helpers that share the static
 * Instance field. Show, SetProgress and CloseWindow each queue their work on the application
 * dispatcher with BeginInvoke, so callers on any thread return at once and the work runs later on
 * the UI thread. Each queued action does nothing while GameBase.Instance.IsRunning is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Torridex.Client.Core;

namespace Torridex.Client
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Set by Show and cleared by CloseWindow; SetProgress and CloseWindow skip their work
        /// while it is null.
        /// </summary>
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
            // The window is created only when this action runs, but a SetProgress called right
            // after Show is queued behind it and so finds Instance set.
            App.Current.Dispatcher.BeginInvoke(new Action(() => {
                // While the 3D scene runs, no progress window is shown.
                if ( GameBase.Instance.IsRunning )
                    return;

                Instance = new ProgressWindow() { Owner = owner, WindowStartupLocation = WindowStartupLocation.CenterOwner };

                // The theme brush is applied only when the current theme provides one; otherwise
                // the bar keeps its XAML foreground.
                if ( ThemeResourceManager.Current.FindResource("ProgressBarBrush") != null )
                    Instance.ProgressBar.Foreground = (Brush)ThemeResourceManager.Current.FindResource("ProgressBarBrush");

                Instance.TextBlockInfo.Text = text;

                Instance.Show();
            }));
        }
        
        /// <summary>
        /// 关闭进度窗口
        /// </summary>
        public static void CloseWindow()
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ( GameBase.Instance.IsRunning )
                    return;

                if (Instance != null)
                {
                    Instance.Close();
                    Instance = null;
                    
                    // Closing the owned window hands keyboard focus back to the main window.
                    MainWindow.Instance.Focus();
                }

            }));
        }

        /// <summary>
        /// 设置进度条的百分比
        /// </summary>
        /// <param name="value"></param>
        public static void SetProgress(Double value)
        {
            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ( GameBase.Instance.IsRunning )
                    return;

                if (Instance != null)
                {
                    Instance.ProgressBar.Value = value;
                    // From 100 upward the bar turns indeterminate; SetProgress(100), for example,
                    // shows ongoing activity instead of a static full bar.
                    if(value >= 100)
                        Instance.ProgressBar.IsIndeterminate = true;
                }
            }));
        }
    }
}
