/*
 * Builds a two-tab panel, each tab holding an EmotionSelector, and exposes handlers that the host
 * wires to a window's mouse and key events. Both handlers end in Close, which only raises Closed,
 * so hiding or removing the panel is left to the subscriber.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torridex.Client
{
    /// <summary>
    /// 表情面板：热门表情与我的表情两页；点击窗口别处或按 Esc 关闭。
    /// </summary>
    public class EmotionRadioButton : UserControl
    {
        public EmotionSelector HotEmotionViewer { get; private set; }

        public EmotionSelector MyEmotionViewer { get; private set; }

        public event EventHandler Closed;

        public EmotionRadioButton()
        {
            HotEmotionViewer = new EmotionSelector();
            MyEmotionViewer = new EmotionSelector();
            var tabs = new TabControl();
            tabs.Items.Add(new TabItem() { Header = "热门", Content = HotEmotionViewer });
            tabs.Items.Add(new TabItem() { Header = "我的", Content = MyEmotionViewer });
            Content = tabs;
        }

        /// <summary>
        /// 宿主窗口上的点击（面板之外）关闭面板。
        /// </summary>
        public void WindowClick(object sender, MouseButtonEventArgs e)
        {
            // IsMouseOver is false when the click lands outside this panel, so clicks inside it
            // keep it open.
            if (!IsMouseOver)
                Close();
        }

        public void EmotionRadioButton_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }

        public void Close()
        {
            // Copying the delegate first avoids a race if the last handler unsubscribes between
            // the null check and the call.
            var handler = Closed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
