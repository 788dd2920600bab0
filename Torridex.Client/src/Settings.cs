/*
 * Holds the program's settings in one static instance and stores it as XML in a config file. Load
 * reads the file into a fresh object, then copies each property onto Instance and also hands the
 * service settings to AppData. Save writes the current object over the same file. Field
 * initializers give the defaults, and they remain whenever Load fails, because errors there are
 * swallowed before anything is copied.
 */
using System.IO;
using System.Xml.Serialization;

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

        private ServiceSettings _serviceSettings = new ServiceSettings();

        /// <summary>
        /// 服务器地址与端口，读入后为 AppData.ServiceSettings。
        /// </summary>
        public ServiceSettings ServiceSettings
        {
            get { return _serviceSettings; }
            set { _serviceSettings = value; }
        }

        /// <summary>
        /// 配置文件：本地数据目录下的 {程序名}.config。
        /// </summary>
        internal static string FileName
        {
            get
            {
                // For an application named "App", the result is App.config inside
                // GApp.ApplicationConfigPath.
                return Path.Combine(GApp.ApplicationConfigPath,
                    string.Format("{0}.config", GApp.ApplicationName));
            }
        }

        /// <summary>
        /// 加载本地配置（MainWindow.LoadConfiguration）；文件不存在或无法读取时保留默认设置。
        /// </summary>
        internal static void Load()
        {
            string path = FileName;

            FileStream fs = null;
            try
            {
                try
                {
                    // OpenOrCreate creates an empty file when none exists. Deserializing that
                    // empty stream throws, the bare catch below swallows it, and Instance keeps
                    // its defaults.
                    fs = new FileStream(path, FileMode.OpenOrCreate);
                    XmlSerializer format = new XmlSerializer(typeof(Settings));
                    lock (format)
                    {
                        Settings s = format.Deserialize(fs) as Settings;
                        // Values are copied onto the existing Instance rather than replacing it,
                        // so code already holding a reference to Instance sees the loaded values.
                        Settings.Instance.ApplicationPath = s.ApplicationPath;
                        Settings.Instance.AutoSignin = s.AutoSignin;
                        Settings.Instance.LastAccount = s.LastAccount;
                        Settings.Instance.DebugMode = s.DebugMode;
                        Settings.Instance.Accounts = s.Accounts;
                        Settings.Instance.ShowActions = s.ShowActions;
                        // The chained assignment makes AppData.ServiceSettings and
                        // Instance.ServiceSettings refer to the same deserialized object.
                        AppData.ServiceSettings = Settings.Instance.ServiceSettings = s.ServiceSettings;
                    }
                }
                catch { }
            }
            finally
            {
                // The stream is closed whether or not reading failed. fs is still null only when
                // the FileStream constructor itself threw.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// 保存本地配置（MainWindow.SaveConfiguration）。
        /// </summary>
        internal void Save()
        {
            string path = FileName;
            FileStream fs = null;
            try
            {
                // FileMode.Create truncates any existing file. With no catch here, errors from
                // opening or serializing reach the caller.
                fs = new FileStream(path, FileMode.Create);
                XmlSerializer xml = new XmlSerializer(typeof(Settings));
                lock (xml)
                {
                    xml.Serialize(fs, this);
                }
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
    }
}
