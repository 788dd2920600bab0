namespace Torridex.Client
{
    /// <summary>
    /// Automatic sign-in starts on and debug level at zero; no account is remembered until one is
    /// set.
    /// </summary>
    public class Settings
    {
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
    }
}
