using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 托盘图标的弹出面板（单击托盘图标时打开），放着 NotifyIconPopupContent；
    /// 也负责新消息的托盘气球。
    /// </summary>
    public class NotifyIconPopup : UserControl
    {
        private static NotifyIconPopup _instance;

        private readonly StackPanel _panel = new StackPanel();

        public NotifyIconPopup()
        {
            Content = _panel;
            ShowBalloon = ShowMessageBalloon;
        }

        public static NotifyIconPopup Instance
        {
            get { return _instance ?? (_instance = new NotifyIconPopup()); }
        }

        public UIElementCollection Children
        {
            get { return _panel.Children; }
        }

        /// <summary>
        /// 登录的帐户；未登录时为 null。
        /// </summary>
        public LoginAccount CurrentMember { get; set; }

        /// <summary>
        /// 显示新消息内容的托盘气球。
        /// </summary>
        public Action<ContentList> ShowBalloon;

        /// <summary>
        /// 登录的帐户换成当前帐户；它的个人面板（PersonalPanel，构造时读帐户）放在弹出面板的最上面。
        /// </summary>
        public void ResetMember()
        {
            CurrentMember = LoginAccount.Instance;
            if (PersonalPanel.Instance != null)
            {
                Children.Remove(PersonalPanel.Instance);
            }
            Children.Insert(0, new PersonalPanel());
        }

        /// <summary>
        /// 按登录的帐户刷新面板（状态、个人面板）。
        /// </summary>
        public void Refresh()
        {
            MainWindow.Instance.SetNotifyIconPopupContentStatusPanel();
            if (PersonalPanel.Instance != null)
            {
                PersonalPanel.Instance.Visibility = CurrentMember != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void HideAtClose()
        {
            MainWindow.Instance.TaskbarIcon.CloseTrayPopup();
        }

        private void ShowMessageBalloon(ContentList content)
        {
            // 同一条消息的元素还要放进消息列表（NotificationPanel），气球里放的是它们的副本
            StackPanel panel = new StackPanel();
            foreach (UIElement element in content)
            {
                panel.Children.Add((UIElement)XamlReader.Parse(XamlWriter.Save(element)));
            }
            Border balloon = new Border() { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(6), Child = panel };
            MainWindow.Instance.TaskbarIcon.ShowCustomBalloon(balloon, PopupAnimation.Fade, 5000);
        }
    }
}
