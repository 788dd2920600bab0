/*
 * Chat helpers for EmbeddedRichTextBox that append names, timestamps and styled messages to the
 * end of its flow document, always into the last paragraph through Add. EmphasizeText recolours
 * every occurrence of a string already in the document, and BindToMatch records where a regex
 * match begins. ApplyTextContentStyle turns a message's TextContentStyle into inline formatting.
 * Clicking an embedded image selects the container that holds it, and EmbeddedImageExcludeBoard
 * and EmbeddedImage carry the data of an inserted picture.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Torridex.Client
{
    public partial class EmbeddedRichTextBox
    {
        /// <summary>
        /// 显示一条聊天消息（按它的文字样式）。
        /// </summary>
        public void AppendMessage(ChatMessageContent cmc)
        {
            // 发言者的名字在前
            if (!string.IsNullOrEmpty(cmc.Name))
                Add(new Run(cmc.Name) { Foreground = SystemColors.HighlightBrush });
            Append(cmc.TextContentStyle, cmc.Message);
        }

        /// <summary>
        /// 显示一个时间标记行。
        /// </summary>
        public void AppendTime(DateTime time)
        {
            // 前一条消息的末行之后另起一行
            Paragraph last = Document.Blocks.LastBlock as Paragraph;
            // A break is added only when the last paragraph ends with something other than a
            // LineBreak, so a timestamp after a finished line does not leave an empty line.
            if (last != null && last.Inlines.LastInline != null && !(last.Inlines.LastInline is LineBreak))
                Add(new LineBreak());
            // Uses a 24-hour clock with seconds.
            Add(new Run(time.ToString("yyyy-MM-dd HH:mm:ss")));
            // The closing break makes whatever is added next start on a new line.
            Add(new LineBreak());
        }

        /// <summary>
        /// 把行内元素接在文档末尾（最后一段；没有段落时新建）。
        /// </summary>
        public void Add(Inline inline)
        {
            Paragraph last = Document.Blocks.LastBlock as Paragraph;
            // A last block that is not a paragraph, such as a list or table, also counts as
            // missing, so a new paragraph is appended after it.
            if (last == null)
            {
                last = new Paragraph();
                Document.Blocks.Add(last);
            }
            last.Inlines.Add(inline);
        }

        /// <summary>
        /// 把文档中所有的 text 改用强调色（系统高亮色）显示。
        /// </summary>
        public void EmphasizeText(string text)
        {
            TextPointer position = Document.ContentStart;
            while (position != null)
            {
                // Only text runs are searched, so an occurrence split across two runs or across a
                // formatting boundary is not found.
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    // Ordinal, case-sensitive search in the rest of the current run.
                    int index = position.GetTextInRun(LogicalDirection.Forward).IndexOf(text, StringComparison.Ordinal);
                    if (index >= 0)
                    {
                        TextPointer start = position.GetPositionAtOffset(index);
                        TextPointer end = start.GetPositionAtOffset(text.Length);
                        new TextRange(start, end).ApplyPropertyValue(TextElement.ForegroundProperty, SystemColors.HighlightBrush);
                        // Resuming at the end of the match rescans the remainder of the same run,
                        // so a run that contains the text twice gets both copies coloured.
                        position = end;
                        continue;
                    }
                }
                position = position.GetNextContextPosition(LogicalDirection.Forward);
            }
        }

        /// <summary>
        /// 位置 position 处的文字以某个匹配开头时，把 position 记在 pointers[slot]。
        /// </summary>
        private void BindToMatch(MatchCollection matches, ref TextPointer[] pointers, int slot, TextPointer position)
        {
            // Only the text from position to the end of its run is checked, and the first match it
            // starts with wins; if none matches, the slot keeps its old value.
            string text = position.GetTextInRun(LogicalDirection.Forward);
            foreach (Match match in matches)
            {
                if (text.StartsWith(match.Value, StringComparison.Ordinal))
                {
                    pointers[slot] = position;
                    break;
                }
            }
        }

        /// <summary>
        /// 按消息的文字样式（字体、字号、斜体、粗体、颜色）显示；没有样式时不变。
        /// </summary>
        private static void ApplyTextContentStyle(Inline inline, TextContentStyle tcs)
        {
            if (inline == null || tcs == null)
                return;
            // Font family, size and colour change only when given (a non-empty name or a positive
            // size), while italic and bold are always set, so an unset flag resets them to normal.
            if (!string.IsNullOrEmpty(tcs.FontFamily))
                inline.FontFamily = new FontFamily(tcs.FontFamily);
            if (tcs.FontSize > 0)
                inline.FontSize = tcs.FontSize;
            inline.FontStyle = tcs.FontItalic ? FontStyles.Italic : FontStyles.Normal;
            inline.FontWeight = tcs.FontBold ? FontWeights.Bold : FontWeights.Normal;
            // The colour string is parsed by ColorConverter, for example #FF0000 or a named colour
            // such as Red.
            if (!string.IsNullOrEmpty(tcs.Foreground))
                inline.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(tcs.Foreground));
        }

        /// <summary>
        /// 点击表情图片：选中它。
        /// </summary>
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image must sit directly in an InlineUIContainer; otherwise the click does
            // nothing.
            InlineUIContainer container = ((FrameworkElement)sender).Parent as InlineUIContainer;
            if (container != null)
            {
                // Selecting from the container's start to its end covers the image as one element.
                Selection.Select(container.ElementStart, container.ElementEnd);
            }
        }
    }

    /// <summary>
    /// 图片（不含边框）的资料：格式、名称与本地路径；作为文本时即路径。
    /// </summary>
    public class EmbeddedImageExcludeBoard
    {
        public string Format { get; set; }

        public string Name { get; set; }

        public string Uri { get; set; }

        public override string ToString()
        {
            return Uri;
        }
    }

    /// <summary>
    /// 插入编辑框的图片（InlineUIContainer.Tag）。
    /// </summary>
    public class EmbeddedImage : EmbeddedImageExcludeBoard
    {
    }
}
