/*
 * Code-behind of the connection-lost window; the constructor only loads its XAML-defined content.
 */
namespace Torridex.Client
{
    /// <summary>
    /// 与服务器的连接断开时的提示：退出程序或关闭提示。
    /// </summary>
    public partial class ConnectionLost : ThemeWindowBase
    {
        public ConnectionLost()
        {
            InitializeComponent();
        }
    }
}
