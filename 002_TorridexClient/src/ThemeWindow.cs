using System.Windows;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 承载一个窗体内容（IWindowContent）的主题窗口。
    /// </summary>
    public class ThemeWindow : ThemeWindowBase
    {
        public ThemeWindow()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            CanMaximize = false;
        }

        /// <summary>
        /// 窗口边框（阴影）颜色。
        /// </summary>
        public ThemeWindow(SolidColorBrush shadow)
            : this()
        {
            BorderBrush = shadow;
        }

        /// <summary>
        /// 显示内容：放入窗口、加载后显示。
        /// </summary>
        internal void ShowWindow(IWindowContent content)
        {
            if (Content != content)
            {
                Content = content;
            }
            content.LoadContent();
            Show();
            Activate();
        }

        /// <summary>
        /// 卸载内容并关闭窗口。
        /// </summary>
        internal void CloseWindow(IWindowContent content)
        {
            content.UnloadContent();
            Content = null;
            Close();
        }
    }
}
