/*
 * Maps shortcut text to expression image paths through one shared ExpressionTable, and builds the
 * inline element that shows such an image inside flowing text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Torridex.Client
{
    /// <summary>
    /// 文字表情表：快捷文字 → 表情图片（ChatInterfaceHandler.ParseElement）。
    /// </summary>
    public static class CharacterPacket
    {
        public static ExpressionTable ExpressionTable = new ExpressionTable();

        /// <summary>
        /// 表情图片的行内元素。
        /// </summary>
        public static Inline CreateElement(string path)
        {
            // The path may be relative or absolute. Stretch.None shows the image at its own pixel
            // size instead of scaling it to the line.
            return new InlineUIContainer(new Image()
            {
                Source = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)),
                Stretch = Stretch.None
            });
        }
    }

    public class ExpressionTable
    {
        public Dictionary<string, StyleBase> Expressions = new Dictionary<string, StyleBase>();
    }

    public class StyleBase
    {
        public string Path { get; set; }
    }
}
