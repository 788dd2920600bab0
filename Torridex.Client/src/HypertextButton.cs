/*
 * Builds link-looking button content: underlined blue text with a hand cursor. Each call creates a
 * new TextBlock.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 链接样式的按钮内容。
    /// </summary>
    public static class HypertextButton
    {
        public static TextBlock Create(string text)
        {
            return new TextBlock(new Underline(new Run(text))) { Foreground = Brushes.Blue, Cursor = Cursors.Hand };
        }
    }
}
