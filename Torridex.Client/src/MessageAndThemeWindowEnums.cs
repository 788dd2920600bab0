/*
 * Declares three enumerations: the kind of holder a chat message belongs to (a contact, a chamber
 * channel or a chamber notification), the theme mode a window can take, and the key press that
 * sends a message. Only the send mode fixes its numbers explicitly, with Enter as 0 and Ctrl+Enter
 * as 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Torridex.Renderer;
using Torridex.Service.Data;
using Torridex.SkeletalAnimation;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Media;
using System.Drawing;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using Brushes = System.Windows.Media.Brushes;
using Brush = System.Windows.Media.Brush;
using Pen = System.Windows.Media.Pen;
using System.Windows.Interop;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Torridex.Client
{
    /// <summary>
    /// 聊天消息宿主类型
    /// </summary>
    public enum MessageHolderType
    {
        // 联系人
        Contact,

        // 二频道
        Chamber,

        // 二频道通知
        ChamberNotify
    }

    /// <summary>
    /// 窗口主题类型
    /// </summary>
    public enum ThemeWindowMode
    {
        /// <summary>
        /// Default is 0 and each later member counts up by one, so Confirmer is 5. Inserting or
        /// reordering a member here changes the value of every member below it.
        /// </summary>
        Default,

        Contact,

        Chamber,

        DisallowsTransparency,

        FileTransfer,

        Confirmer
    }

    /// <summary>
    /// 发送消息方式
    /// </summary>
    public enum MessageSendMode
    {
        // 按Enter发送
        Enter = 0,

        // 按Ctrl+Enter发送
        CtrlEnter = 1,
    }


}
