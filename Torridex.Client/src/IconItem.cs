/*
 * Shows an icon as a 32×32 image read from a stream, and carries an IconIndex set by whoever
 * creates it.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Torridex.Client
{
    /// <summary>
    /// 图标选择框中的一项：显示图标，并记住它在图标列表中的编号。
    /// </summary>
    public class IconItem : Image
    {
        public IconItem(Stream stream)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // With OnLoad the whole stream is read during EndInit, so the caller may close the
            // stream afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            Source = bitmap;
            Width = 32;
            Height = 32;
        }

        public int IconIndex { get; set; }
    }
}
