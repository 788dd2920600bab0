/*
 * Converts a WPF bitmap to a System.Drawing icon by way of PNG bytes, and brings a window to the
 * front.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Torridex.Client.Extensions
{
    /// <summary>
    /// WPF 图像转为托盘图标（System.Drawing.Icon），以及窗口置前。
    /// </summary>
    public static class WindowsExtensions
    {
        public static System.Drawing.Icon GetDrawingIcon(this BitmapSource image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                encoder.Save(ms);
                // Save leaves the stream at its end; rewinding lets the GDI+ bitmap read the PNG
                // from the start.
                ms.Position = 0;
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ms))
                {
                    return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                }
            }
        }

        public static void BringWindowTop(this Window window)
        {
            // Switching Topmost on and straight off lifts the window above others without keeping
            // it pinned there, and Activate then gives it focus.
            window.Topmost = true;
            window.Topmost = false;
            window.Activate();
        }
    }
}
