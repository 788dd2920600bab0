/*
 * Defines two taskbar icon sizes whose values are pixel edge lengths. It also adds a helper that
 * scales a contact's portrait PNG to that square size and wraps it as an icon.
 */
using System.IO;

namespace Torridex.Client
{
    /// <summary>
    /// 任务栏图标的尺寸。
    /// </summary>
    public enum TaskbarIconSize
    {
        X16 = 16,
        X32 = 32
    }
}

namespace Torridex.Service.Data
{
    using Torridex.Client;

    public static class ExtensionMethods
    {
        /// <summary>
        /// 联系人的头像（AppPath.Portrait 下的 {id}.png）做成的任务栏图标；没有头像时为 null。
        /// </summary>
        public static System.Drawing.Icon GetTaskBarIcon(int id, TaskbarIconSize size)
        {
            if (AppPath.Portrait == null)
            {
                return null;
            }
            // The file name is the id plus ".png"; for example, id 42 looks for 42.png.
            string path = Path.Combine(AppPath.Portrait, id + ".png");
            if (!File.Exists(path))
            {
                return null;
            }
            using (System.Drawing.Bitmap portrait = new System.Drawing.Bitmap(path))
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(portrait, (int)size, (int)size))
            {
                // The icon is built from an HICON created from the scaled bitmap, so disposing the
                // two bitmaps afterward does not destroy it.
                return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
        }
    }
}
