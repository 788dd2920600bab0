/*
 * Static actions that link MessageWindow, MainWindow, Net, Settings and LoginAccount; none of them
 * keeps state of its own.
 */
namespace Torridex.Client
{
    /// <summary>
    /// 托盘面板等处共用的界面动作。
    /// </summary>
    public static class UIBehavior
    {
        /// <summary>
        /// 打开（或激活）消息窗口。
        /// </summary>
        public static void OpenMessageWindow()
        {
            if (MessageWindow.Instance == null)
            {
                // Instance is read again right after construction, so the new window must be
                // reachable through it for the following calls.
                new MessageWindow();
            }
            MessageWindow.Instance.Show();
            MessageWindow.Instance.Activate();
            // The main window's message notification is stopped only after the message window has
            // been shown and activated.
            MainWindow.Instance.StopMessageNotify();
        }

        /// <summary>
        /// 把登录帐户的状态告诉服务器。
        /// </summary>
        public static void UpdateAccountStatus()
        {
            // Does nothing when there is no connection object or it is not connected; the status
            // is not kept for later.
            if (Net.Current != null && Net.Current.IsConnected)
            {
                Net.Current.SetContactStatus();
            }
        }

        /// <summary>
        /// 登录帐户的状态记入帐户历史并保存程序设置。
        /// </summary>
        public static void SaveCurrentAccount()
        {
            // Matches the history entry by LoginName. When none matches, the configuration is
            // still saved, just without a status change.
            LoginAccount account = Settings.Instance.Accounts.Find(a => a.LoginName == LoginAccount.Instance.LoginName);
            if (account != null)
            {
                account.Status = LoginAccount.Instance.Status;
            }
            MainWindow.Instance.SaveConfiguration();
        }
    }
}
