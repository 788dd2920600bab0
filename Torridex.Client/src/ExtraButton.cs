using System.Windows.Controls;

namespace Torridex.Client
{
    /// <summary>
    /// 附加按钮（MessageSendModeButton 中选择发送方式的按钮）。
    /// </summary>
    public class ExtraButton : Button
    {
    }
}
