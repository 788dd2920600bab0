/*
 * Builds the chat frame as a lazily created shared instance whose grid holds a list view and the
 * chat panel, and tracks the current contact and unseen notices. The panel appends each message as
 * a wrapping row and keeps two counters, rows shown and rows read, whose difference is the unread
 * count.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天框：导航列表、与当前成员聊天的面板，以及未看的系统通知。
    /// </summary>
    public class ChatFrame : UserControl
    {
        private static ChatFrame _current;

        private readonly Grid _content = new Grid();

        public ChatFrame()
        {
            ChatPanel = new ChatPanel();
            NoticeMessages = new List<ContentList>();
            _content.Children.Add(new ListView());
            _content.Children.Add(ChatPanel);
            base.Content = _content;
        }

        public static ChatFrame Current
        {
            // Created on first access; a ChatFrame built with new elsewhere is a different
            // instance.
            get { return _current ?? (_current = new ChatFrame()); }
        }

        /// <summary>
        /// Hides UserControl.Content to expose the grid with its real type; base.Content refers to
        /// the same grid.
        /// </summary>
        public new Grid Content
        {
            get { return _content; }
        }

        public ChatPanel ChatPanel { get; private set; }

        /// <summary>
        /// 正在聊天的联系人；没有时为 null。
        /// </summary>
        public Contact CurrentMember { get; set; }

        /// <summary>
        /// 未看的系统通知。
        /// </summary>
        public List<ContentList> NoticeMessages { get; private set; }

        /// <summary>
        /// 登录后没有正在聊天的联系人。
        /// </summary>
        public void RefreshCurrentMember()
        {
            CurrentMember = null;
        }
    }

    /// <summary>
    /// 与当前成员的聊天面板：收到的消息逐条显示，记录读到哪一条。
    /// </summary>
    public class ChatPanel : UserControl
    {
        private readonly StackPanel _messages = new StackPanel();

        public ChatPanel()
        {
            // Hidden rather than Collapsed, so the button keeps its space at the top of the dock
            // panel.
            ButtonNotice = new Button() { Content = "通知", Visibility = Visibility.Hidden };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(ButtonNotice, Dock.Top);
            panel.Children.Add(ButtonNotice);
            // The last child fills the rest of the dock panel, so the scrolling message list takes
            // all the space below the button.
            panel.Children.Add(new ScrollViewer() { Content = _messages });
            Content = panel;
        }

        /// <summary>
        /// 面板固定显示（不自动收起）。
        /// </summary>
        public bool IsPinned { get; set; }

        public Button ButtonNotice { get; private set; }

        /// <summary>
        /// 已显示的消息条数。
        /// </summary>
        public int ReadUpperBound { get; private set; }

        /// <summary>
        /// 用户看过的消息条数。
        /// </summary>
        public int LastReadUpperBound { get; set; }

        public void ShowBalloon(ContentList content)
        {
            WrapPanel message = new WrapPanel();
            foreach (UIElement element in content)
            {
                message.Children.Add(element);
            }
            _messages.Children.Add(message);
            // Taken from the child count instead of incremented, so it always equals the number of
            // rows displayed.
            ReadUpperBound = _messages.Children.Count;
        }

        public void DisplayMessageAsReaded(ChatMessageHolder holder)
        {
            holder.IsShown = true;
            // Marks everything displayed so far as read, not only this holder's message.
            LastReadUpperBound = ReadUpperBound;
        }
    }
}
