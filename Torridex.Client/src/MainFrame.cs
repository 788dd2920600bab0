/*
 * Holds one lazily created frame whose content grid starts with a navigation ListView; once the
 * static signedIn flag is set, activating it navigates the start frame to the main page.
 */
using System;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 主框：登录后的导航列表；激活时把启动框切到社区主界面。
    /// </summary>
    public class MainFrame : UserControl
    {
        private static MainFrame _current;

        private readonly Grid _content = new Grid();

        /// <summary>
        /// 已登录，主框可以进入。
        /// </summary>
        public static bool signedIn;

        public MainFrame()
        {
            _content.Children.Add(new ListView());
            base.Content = _content;
        }

        public static MainFrame Current
        {
            get { return _current ?? (_current = new MainFrame()); }
        }

        /// <summary>
        /// Hides UserControl.Content and returns the grid set as base content, whose first child
        /// other code reads as the ListView.
        /// </summary>
        public new Grid Content
        {
            get { return _content; }
        }

        public void OnActivated(object sender, EventArgs e)
        {
            if (signedIn)
            {
                AppEntry();
            }
        }

        /// <summary>
        /// 进入社区主界面。
        /// </summary>
        public void AppEntry()
        {
            StartFrame.Instance.Navigate(StartFramePage.Main);
        }
    }
}
