/*
 * Sets up the WPF application: startup loads the Chinese string dictionary into StringResources,
 * creates and shows the main window, and opens the debug log viewer when
 * Settings.Instance.DebugMode is above zero. The dispatcher exception handler marks the exception
 * handled, which keeps the application running, and then detaches itself, so later exceptions do
 * not reach it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Torridex.Service;

namespace Torridex.Client
{
    public partial class App : Application
    {
        #region Global exception handler
        private void Application_DispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;

            Application.Current.DispatcherUnhandledException -=
                new DispatcherUnhandledExceptionEventHandler(Application_DispatcherUnhandledException);
        }
        #endregion

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Strings load before the window is built because windows read their titles and labels
            // from StringResources.Instance.
            LoadStringResources();

            var window = new MainWindow();
            // Assigning Application.MainWindow before Show makes this the window WPF treats as the
            // main one.
            MainWindow = window;
            window.Show();

            // 调试模式（程序设置，MainWindow 启动时读入）打开调试日志窗口
            if (Settings.Instance.DebugMode > 0)
                DebugViewer.Show();
        }

        private void LoadStringResources()
        {
            try
            {
                Uri languageUri = new Uri("./Client/Resources/StringResources_CN.xaml", UriKind.Relative);
                var dict = Application.LoadComponent(languageUri) as ResourceDictionary;
                StringResources.Instance.Set(dict);
            }
            catch (Exception er)
            {
                LogFile.WriteLine(er.Message + er.StackTrace);

                // If the dictionary cannot be loaded, the error and stack trace are logged and the
                // application is asked to shut down.
                Application.Current.Shutdown();
            }
        }
    }
}
