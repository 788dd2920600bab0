namespace Torridex.Client
{
    /// <summary>
    /// Automatic sign-in starts on and debug level at zero; no account is remembered until one is
    /// set.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// 程序设置，启动时由 MainWindow.LoadConfiguration 从配置文件读入。
        /// </summary>
        public static Settings Instance = new Settings();

        private string _applicationPath = null;
        private System.Collections.Generic.List<LoginAccount> _accounts = new System.Collections.Generic.List<LoginAccount>();

        public string ApplicationPath
        {
            get { return _applicationPath; }
            set { _applicationPath = value; }
        }

        /// <summary>
        /// 登录帐户历史（记住的密码为 SecurityPassword 的保存形式）。
        /// </summary>
        public System.Collections.Generic.List<LoginAccount> Accounts
        {
            get { return _accounts; }
            set { _accounts = value; }
        }

        private string _lastAccount = null;
        private bool _autoSignin = true;
        private int _debugMode = 0;

        public string LastAccount
        {
            get { return _lastAccount; }
            set { _lastAccount = value; }
        }
        public bool AutoSignin
        {
            get { return _autoSignin; }
            set { _autoSignin = value; }
        }
        public int DebugMode
        {
            get { return _debugMode; }
            set { _debugMode = value; }
        }

        private ActionSetting _showActions = new ActionSetting();

        /// <summary>
        /// 行为选择器列出的动作和选定的动作。
        /// </summary>
        public ActionSetting ShowActions
        {
            get { return _showActions; }
            set { _showActions = value; }
        }
    }
}
