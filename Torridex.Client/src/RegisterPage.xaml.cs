/*
 * Collects email, name, the password twice and a country/state/city choice, checks that the two
 * passwords match, then sends a signup through Net and disables the button. Completed handles the
 * reply. On success it stores the name and password in AppData.PersonalData, saves the account ID
 * as the last account and passes the data to the main window's auto-login. On failure it shows a
 * status and re-enables the button on the UI thread. The two password boxes share one SecureString
 * through DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Net;

using Torridex.Service.Data;
using System.Data.SqlServerCe;
using Torridex.Zdh;
using Torridex.Service;

namespace Torridex.Client {
    /// <summary>
    /// 注册页面。
    /// </summary>
    public partial class RegisterPage : Page {
        /// <summary>
        /// Points to the most recently constructed page; each new page replaces it.
        /// </summary>
        public static RegisterPage Instance;

        /// <summary>
        /// Holds the last submitted form; Completed reads Name and Password from it, so Connect
        /// must run first.
        /// </summary>
        private RegigsterData _data;

        /// <summary>
        /// 构造注册页面。
        /// </summary>
        public RegisterPage() {
            InitializeComponent();
            Instance = this;

            EditPassword.Loaded += new RoutedEventHandler(OnPasswordLoaded);
            EditConfirmPassword.Loaded += new RoutedEventHandler(OnPasswordLoaded);
            EditPassword.PasswordChanged += new RoutedEventHandler(OnPasswordChanged);
            EditConfirmPassword.PasswordChanged += new RoutedEventHandler(OnPasswordChanged);
            ButtonRegister.Click += new RoutedEventHandler(ButtonRegister_Click);
            ButtonReturn.Click += new RoutedEventHandler(ButtonReturn_Click);

            // Initialize runs on every Loaded event, so it repeats each time the page is loaded
            // again.
            Loaded += (_, __) => Initialize();
        }

        private void Initialize() {
            Settings conf = Settings.Instance;

            // Without Settings the watermark, region panel and focus setup are all skipped.
            if(conf == null)
                return;

            EditEmail.SetResourceReference(TextBoxWatermarkManager.WatermarkProperty, "RegisterEmailWatermark");
            EditCountryRegion.SetResourceReference(CountryRegionPanel.ChannelStatusProperty, "ReceiveOnly");
            EditCountryRegion.GetCountryRegionData();

            EditEmail.Focus();
        }

        /// <summary>
        /// Both boxes are refilled from the same SecureString, so after a reload the confirm box
        /// holds the first box's password, not its own.
        /// </summary>
        private void OnPasswordLoaded(object sender, RoutedEventArgs e) {
            if(sender.Equals(EditPassword))
                EditPassword.Password = new NetworkCredential(String.Empty, DataContext as System.Security.SecureString).Password;
            else if(sender.Equals(EditConfirmPassword))
                EditConfirmPassword.Password = new NetworkCredential(String.Empty, DataContext as System.Security.SecureString).Password;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e) {
            // A change in either box stores the first box's SecurePassword, never the confirm
            // box's.
            DataContext = EditPassword.SecurePassword;
        }

        private void ButtonRegister_Click(object sender, RoutedEventArgs e) {
            Connect();
        }

        /// <summary>
        /// 连接服务器。
        /// </summary>
        private void Connect() {
            _data = new RegigsterData();
            _data.Email = EditEmail.Text;
            _data.Name = EditName.Text;
            _data.Password = EditPassword.Password;
            _data.ConfirmPassword = EditConfirmPassword.Password;
            _data.CountryRegion = EditCountryRegion.GetCountryRegionCode();
            _data.State = EditCountryRegion.GetStateCode();
            _data.City = EditCountryRegion.GetCityCode();
            // A mismatch stops before any network call and leaves the button enabled.
            if (_data.Password != _data.ConfirmPassword) {
                ShowStatus("确认错误，请重新确认密码");
                return;
            }

            // 注册请求经 Net 发往设置中的服务器（AppData.ServiceSettings）
            var net = Net.Current ?? new Net();
            // Connect is tried only when not connected; if that fails, Signup is skipped, but the
            // status text and the disabled button below still apply.
            if (!net.IsConnected)
                net.Connect();
            if (net.IsConnected)
                net.Signup(_data);
            ShowStatus(StringResources.Instance.Info_Login_Attempt);

            // The button stays disabled until Completed(false) or another EnableSubmit call.
            DisableSubmit();
        }
        private void ButtonReturn_Click(object sender, RoutedEventArgs e) {
            StartFrame.Instance.GoBack();
        }

        #region 注册消息
        
        /// <summary>
        /// Success runs on the caller's thread and leaves the button disabled; only failure goes
        /// through the Dispatcher and re-enables it.
        /// </summary>
        public void Completed(bool result) {
            if (result) {
                AppData.PersonalData.Name = _data.Name;
                AppData.PersonalData.Password = _data.Password;
                // The account ID comes from AppData.PersonalData, not from the form.
                Settings.Instance.LastAccount = AppData.PersonalData.ID.ToString();
                MainWindow.Instance.setAutoLogin(AppData.PersonalData);
                
            } else {
                Dispatcher.BeginInvoke(new Action(delegate {
                    ShowStatus(StringResources.Instance.Info_Login_Failure);
                    EnableSubmit();
                }), System.Windows.Threading.DispatcherPriority.Normal);

            }

        }

        #endregion

        #region 按钮状态

        public void Submit() {
            // Does nothing while a request is pending, because DisableSubmit clears IsEnabled.
            if (ButtonRegister.IsEnabled) Connect();
        }
        public void EnableSubmit() {
            ButtonRegister.IsEnabled = true;
        }
        public void DisableSubmit() {
            ButtonRegister.IsEnabled = false;

        }
        #endregion
        #region Internal

        /// <summary>
        /// 显示状态。
        /// </summary>
        internal void ShowStatus(string message) {
            // Status text is shown by the main window, not by this page.
            MainWindow.Instance.ShowStatus(message);
        }

        #endregion
    }
}
