/*
 * Shows pending notices in one scrollable window, with one WrapPanel row per ContentList holding
 * that list's elements in order. A static field remembers the most recently constructed window
 * until a Closed event clears it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 通知窗口的基类。
    /// </summary>
    public class Notice : ThemeWindowBase
    {
    }
}

namespace Torridex.Client.UI
{
    /// <summary>
    /// 列出未看的系统通知；同时只开一个。
    /// </summary>
    public class NoticeWindow : Notice
    {
        private static NoticeWindow _open;

        public NoticeWindow(List<ContentList> notices)
        {
            Title = "通知";
            Width = 360;
            Height = 300;
            CanMaximize = false;
            StackPanel panel = new StackPanel();
            // Each notice becomes its own row, and its elements wrap within that row.
            foreach (ContentList notice in notices)
            {
                WrapPanel item = new WrapPanel();
                foreach (UIElement element in notice)
                {
                    item.Children.Add(element);
                }
                panel.Children.Add(item);
            }
            Content = new ScrollViewer() { Content = panel };
            // Constructing a window replaces any earlier reference. Closed sets the field back to
            // null, after which CheckTopMost returns null.
            _open = this;
            Closed += (sender, e) => _open = null;
        }

        /// <summary>
        /// 已经打开的通知窗口；没有时为 null。
        /// </summary>
        public static Notice CheckTopMost()
        {
            return _open;
        }
    }
}
