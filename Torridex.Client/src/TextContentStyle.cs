/*
 * Plain data holder for message text formatting. Foreground stays a string, and nothing here
 * parses or checks any of the values.
 */
namespace Torridex.Client
{
    /// <summary>
    /// Message text style.
    /// 消息文本样式：字体、字号、斜体、粗体和前景色（颜色字符串）。
    /// </summary>
    public class TextContentStyle
    {
        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public bool FontItalic { get; set; }

        public bool FontBold { get; set; }

        public string Foreground { get; set; }
    }
}
