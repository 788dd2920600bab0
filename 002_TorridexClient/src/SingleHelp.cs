using System;
using System.IO;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 唯一的帮助窗口：程序目录下的 Help/index.html。
    /// </summary>
    public class SingleHelp
    {
        private static SingleHelp _current;

        private ThemeWindowBase _window;

        public static SingleHelp Current
        {
            get { return _current ?? (_current = new SingleHelp()); }
        }

        public void Show()
        {
            if (_window == null)
            {
                WebBrowser browser = new WebBrowser();
                _window = new ThemeWindowBase(ThemeWindowMode.DisallowsTransparency) { Title = "帮助", Width = 640, Height = 480, Content = browser };
                _window.Closed += (sender, e) => _window = null;
                browser.Navigate(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "index.html")));
            }
            _window.Show();
            _window.Activate();
        }

        public void Close()
        {
            if (_window != null)
            {
                _window.Close();
            }
        }
    }
}
