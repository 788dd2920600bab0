using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// MainPage 联系页的内容（分组菜单与联系人树）。
    /// </summary>
    public class ContactPanel : DockPanel
    {
    }
}
