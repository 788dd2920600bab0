/*
 * Shows unseen messages in a small window that cannot be maximized. The window hosts the single
 * NotificationPanel, which keeps one NotificationItem per holder type and id, and each item's
 * ShowMessage adds one horizontal row per message. Closing the window detaches the panel and
 * clears Instance, so the next window can show the same panel with the rows it already has.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 消息窗口：列出新收到、还没看的消息（NotificationPanel）。
    /// </summary>
    public class MessageWindow : ThemeWindowBase
    {
        public static MessageWindow Instance;

        public MessageWindow()
        {
            // Instance always points at the most recently constructed window.
            Instance = this;
            Title = "消息";
            Width = 320;
            Height = 400;
            CanMaximize = false;
            Content = new ScrollViewer() { Content = NotificationPanel.Instance };
            Closed += (sender, e) =>
            {
                ((ScrollViewer)Content).Content = null;
                Instance = null;
            };
        }
    }

    /// <summary>
    /// 新消息列表，按消息的宿主（联系人、展厅）分组。
    /// </summary>
    public class NotificationPanel : StackPanel
    {
        private static NotificationPanel _instance;

        public static NotificationPanel Instance
        {
            // The panel is created on first use and kept for the life of the process, so its items
            // survive while no window is open.
            get { return _instance ?? (_instance = new NotificationPanel()); }
        }

        public NotificationItem AddOrGetItem(ChatMessageHolder holder)
        {
            // Every child is cast to NotificationItem, so adding any other kind of element to the
            // panel makes this loop throw InvalidCastException.
            foreach (NotificationItem item in Children)
            {
                // Items match on Type and Id only. A later holder with a new Name reuses the
                // existing item, which keeps its original header.
                if (item.Holder.Type == holder.Type && item.Holder.Id == holder.Id)
                {
                    return item;
                }
            }
            NotificationItem added = new NotificationItem(holder);
            Children.Add(added);
            return added;
        }
    }

    /// <summary>
    /// 一个宿主的新消息。
    /// </summary>
    public class NotificationItem : HeaderedContentControl
    {
        private readonly StackPanel _messages = new StackPanel();

        public NotificationItem(ChatMessageHolder holder)
        {
            Holder = holder;
            Header = holder.Name;
            Content = _messages;
        }

        public ChatMessageHolder Holder { get; private set; }

        public void ShowMessage(ContentList content)
        {
            StackPanel message = new StackPanel() { Orientation = Orientation.Horizontal };
            // Each element is moved into the new row, so it must not already have a parent. The
            // elements appear in the order content yields them.
            foreach (UIElement element in content)
            {
                message.Children.Add(element);
            }
            _messages.Children.Add(message);
        }
    }

    /// <summary>
    /// 消息的宿主（联系人或展厅）和它的一条待显示消息。
    /// </summary>
    public class ChatMessageHolder
    {
        public MessageHolderType Type { get; set; }

        /// <summary>
        /// 联系人或展厅的编号。
        /// </summary>
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 待显示的消息（Message）。
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 消息已经显示给用户。
        /// </summary>
        public bool IsShown { get; set; }
    }
}
