/*
 * Hosts the start-up pages inside the frame cFrame and switches among them by a StartFramePage
 * value. Navigate records the value in CurrentPage and loads the matching login, register, main or
 * offline page from its component path, while GoBack always returns to the login page. The static
 * Instance lets other pages reach the frame.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Torridex.Client {
    /// <summary>
    /// 启动窗口落入界面。
    /// </summary>
    public partial class StartFrame : UserControl {
        /// <summary>
        /// Set by the most recently constructed instance; GoBack callers such as the register page
        /// reach the frame through it.
        /// </summary>
        public static StartFrame Instance;

        public StartFramePage CurrentPage {
            get { return _currentPage; }
            set {
                _currentPage = value;
            }
        }
        private StartFramePage _currentPage;

        public StartFrame() {
            // Instance is set before InitializeComponent, so it points to the newest frame even
            // while that frame is being built.
            Instance = this;
            InitializeComponent();
        }

        /// <summary>
        /// The page history is not used; this always shows the login page.
        /// </summary>
        public void GoBack() {
            Navigate(StartFramePage.Login);
        }

        public void Navigate(StartFramePage page) {
            Trace.WriteLine("启动框落入界面跳转至" + page.ToString());
            // CurrentPage is updated even for a value with no branch below, in which case the
            // frame keeps showing its current page.
            CurrentPage = page;
            if(page == StartFramePage.Login)
                cFrame.Navigate(new Uri("/Torridex.Client;component/Ui/LoginPage.xaml", UriKind.RelativeOrAbsolute));
            else if(page == StartFramePage.Register)
                cFrame.Navigate(new Uri("/Torridex.Client;component/Ui/RegisterPage.xaml", UriKind.RelativeOrAbsolute));
            else if(page == StartFramePage.Main)
                cFrame.Navigate(new Uri("/Torridex.Client;component/Ui/MainPage.xaml", UriKind.RelativeOrAbsolute));
            else if(page == StartFramePage.Offline)
                cFrame.Navigate(new Uri("/Torridex.Client;component/Ui/OfflinePage.xaml", UriKind.RelativeOrAbsolute));
        }

    }
}
