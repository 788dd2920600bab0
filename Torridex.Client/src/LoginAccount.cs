using System;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// Login username and password.
    /// 登陆用户名和密码。
    /// </summary>
    public class LoginAccount : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The username for login.
        /// 登陆的用户名。
        /// </summary>
        private string _loginName;

        /// <summary>
        /// The password for login.
        /// 登陆的密码。
        /// </summary>
        private string _password;

        /// <summary>
        /// If remember password.
        /// 保存密码。
        /// </summary>
        private bool _isRememberPassword;

        /// <summary>
        /// The username for login.
        /// 登陆的用户名。
        /// </summary>
        public string LoginName {
            get { 
                return _loginName; 
            }
            // No checks: null or empty names are kept as given.
            set { 
                _loginName = value; 
            }
        }

        /// <summary>
        /// The password for login.
        /// 登陆的密码。
        /// </summary>
        public string Password {
            get {
                return _password; 
            }
            // Kept as given, with no checks on null or empty values.
            set {
                _password = value; 
            }
        }

        /// <summary>
        /// If remember password.
        /// 保存密码。
        /// </summary>
        public bool IsRememberPassword {
            get {
                return _isRememberPassword; 
            }
            // Only records the choice; nothing in this class keeps or clears the password based on
            // it.
            set { 
                _isRememberPassword = value; 
            }
        }

        /// <summary>
        /// 当前登录的账户。
        /// </summary>
        public static LoginAccount Instance = new LoginAccount();

        /// <summary>
        /// 用户号（数字账号）。
        /// </summary>
        public int Id { get; set; }

        private string _nickName;

        /// <summary>
        /// 昵称：服务器返回的自己资料中的名字（托盘提示、个人面板显示）。
        /// </summary>
        public string NickName {
            get { return _nickName; }
            set {
                _nickName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NickName"));
            }
        }

        public byte[] Portrait { get; set; }

        /// <summary>
        /// 登录时选择的在线状态。
        /// </summary>
        public ContactStatus Status { get; set; }

        /// <summary>
        /// 是否还未在本机登录过（新保存的账户）。
        /// </summary>
        public bool IsOutSide { get; set; }

        public DateTime LastTime { get; set; }

        private string _mood;

        /// <summary>
        /// 心情（个人面板的状态旁显示）：服务器返回的自己资料中的签名。
        /// </summary>
        public string Mood {
            get { return _mood; }
            set {
                _mood = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Mood"));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private RsaKeyPair _rsaKeyPair;

        /// <summary>
        /// 本账户的 RSA 密钥对（密钥交换用），第一次用到时生成；不随账户历史保存。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public RsaKeyPair RsaKeyPair {
            get { return _rsaKeyPair ?? (_rsaKeyPair = RsaKeyPair.Create()); }
            set { _rsaKeyPair = value; }
        }

        /// <summary>
        /// 登录：连接服务器（Net.Current，没有则创建；已连着的连接，例如注册或登录失败后，接着用）并发送登录请求；
        /// 结果由 Net.SuccessOperation 交给界面（Signin、SigninFailed、ConnectFail）。
        /// </summary>
        public void Login() {
            Id = int.Parse(LoginName);
            var net = Net.Current ?? new Net();
            if (!net.IsConnected)
                net.Connect();
            if (net.IsConnected)
                net.Signin();
        }

        /// <summary>
        /// 把 Password 设为新密码；没有连接时返回 false。
        /// </summary>
        public bool ModifyPassword() {
            var net = Net.Current;
            if (net == null || !net.IsConnected)
                return false;
            net.ChangePassword(SecurityPassword.Convert(Password));
            return true;
        }
    }
}
