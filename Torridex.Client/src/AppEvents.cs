using System;
using System.Windows.Media;

namespace Torridex.Client
{
    /// <summary>
    /// 界面之间的通知。
    /// </summary>
    public static class AppEvents
    {
        /// <summary>
        /// 用户（帐号）的消息文字颜色改变了：聊天室中他的形象随之换色。
        /// </summary>
        public static Action<string, Color> OnSetActorColor;
    }
}
