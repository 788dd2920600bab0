using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torridex.Client
{
    /// <summary>
    /// Runs an action with a wait cursor on the main window, and supplies a Button styled as a
    /// link.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// 运行动作，其间主窗口显示忙碌光标。
        /// </summary>
        public static void SplashRunning_StickyScreen(Action action)
        {
            // Cursor changes go through the main window's Dispatcher, so this may be called from
            // any thread, while the action itself runs on the caller's thread.
            MainWindow.Instance.Dispatcher.Invoke(new Action(() => MainWindow.Instance.Cursor = Cursors.Wait));
            try
            {
                action();
            }
            finally
            {
                // Runs in finally, so the default cursor comes back even when the action throws.
                MainWindow.Instance.Dispatcher.Invoke(new Action(() => MainWindow.Instance.Cursor = null));
            }
        }

        /// <summary>
        /// 外观为链接的按钮。
        /// </summary>
        public class HyperlinkButton : Button
        {
            public HyperlinkButton()
            {
                Cursor = Cursors.Hand;
                Foreground = SystemColors.HotTrackBrush;
                Background = System.Windows.Media.Brushes.Transparent;
                BorderThickness = new Thickness(0);
            }
        }
    }
}
