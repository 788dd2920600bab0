namespace Torridex.Client
{
    /// <summary>
    /// Login username and password.
    /// 登陆用户名和密码。
    /// </summary>
    public class LoginAccount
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
    }
}
