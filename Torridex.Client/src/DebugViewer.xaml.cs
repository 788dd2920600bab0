/*
 * A single shared debug log panel, shown in a ThemeWindow that is created on demand. Show turns
 * logging on and, on the panel's dispatcher, builds the host if missing and then activates it.
 * AppendDebugLog and ShowException pass text to the UI thread through AppendText. AppendText drops
 * everything until ShowMessage is true, so lines logged before the first Show are lost.
 * UnloadContent clears the host so that the next Show builds a new window.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Torridex.Renderer;
using Torridex.Service.Data;

namespace Torridex.Client
{
    public partial class DebugViewer : UserControl, IWindowContent
    {
        /// <summary>
        /// Created on first use of the class, so its Dispatcher belongs to the thread that first
        /// touched DebugViewer.
        /// </summary>
        public static DebugViewer Instance = new DebugViewer();
        /// <summary>
        /// Set to true by Show and never set back to false in this file, so closing the window does
        /// not stop logging.
        /// </summary>
        public static bool ShowMessage = false;

        ThemeWindow _host;

        #region IWM

        public DebugViewer()
        {
            InitializeComponent();


        }

        private void DebugViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        public static void Show()
        {
            ShowMessage = true;



            // Invoke blocks the caller until the UI thread has finished the window setup.
            Instance.Dispatcher.Invoke(new Action(() =>
                {
                    if (Instance._host == null)
                    {
                        Instance._host = new ThemeWindow { Content = Instance, Title = "Debug", SizeToContent = SizeToContent.Manual, Width = 480, Height = 320 };
                        Instance._host.ShowWindow(Instance);
                        Instance._host.Show();
                    }
                    Instance._host.Activate();
                }));
        }

        public static void AppendDebugLog(string log)
        {
            // Example: "a\r\n\r\nb" yields "a" and "b", because the empty pieces between
            // separators are removed; each line is marshalled separately.
            foreach (var message in log.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Instance.Dispatcher.Invoke(new Action(() =>
                {
                    Instance.AppendText(message.Trim());
                }));
            }
        }

        public static void ShowException(Exception e)
        {
            Instance.Dispatcher.Invoke(new Action(() =>
                {
                    // Example: a message "Timeout" from source "Net" appears as "Timeout(Net)".
                    Instance.AppendText(string.Format("{0}({1})", e.Message, e.Source));
                }));
        }

        internal void AppendText(string log)
        {
            if (!ShowMessage)
            {
                return;
            }

            // Inserting at Text.Length appends the line; a box that holds only whitespace is
            // replaced instead, and each line looks like "[14:05:09] text".
            if (!string.IsNullOrWhiteSpace(TextDebugLog.Text))
            {
                TextDebugLog.Text = TextDebugLog.Text.Insert(TextDebugLog.Text.Length, string.Format("[{0}] {1}\n", DateTime.Now.ToString("HH:mm:ss"), log));
            }
            else
            {
                TextDebugLog.Text = string.Format("[{0}] {1}\n", DateTime.Now.ToString("HH:mm:ss"), log);
            }

            // Keeps the newest line in view.
            TextDebugLog.ScrollToEnd();
        }

        public void LoadContent()
        {
        }

        public void UnloadContent()
        {
            // 窗口已关闭，再次 Show 时新建
            _host = null;
        }
        #endregion

        private void TextDebugLog_MouseDown(object sender, RoutedEventArgs e)
        {
        }
    }
}
