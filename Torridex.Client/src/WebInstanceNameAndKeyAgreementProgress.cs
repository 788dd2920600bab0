using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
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
    /// Names the embedded web pages the client can open. Present is the only one that needs a POST
    /// request, so code that opens these pages has to treat it apart from the others.
    /// </summary>
    public enum WebInstanceName
    {
        /// <summary>
        /// 主页。
        /// </summary>
        Home,

        /// <summary>
        /// 二频道聊天。
        /// </summary>
        ChamberDiscussionGroup,

        /// <summary>
        /// 用户个人资料。
        /// </summary>
        PersonalProfile,

        /// <summary>
        /// 我的信笺。
        /// </summary>
        Mailbox,

        /// <summary>
        /// 实名认证中心。
        /// </summary>
        CertificationCenter,

        /// <summary>
        /// 搜索。
        /// </summary>
        Search,

        /// <summary>
        /// 备案中心(POST方式)
        /// </summary>
        Present,

        /// <summary>
        /// 帮助。
        /// </summary>
        Help,

        /// <summary>
        /// 展厅用户管理。
        /// </summary>
        ChamberUserManager
    }


    /// <summary>
    /// Key exchange steps between requester and responder, in order: both public keys are swapped
    /// first, then the private keys, then Completed. None means no exchange has begun. Keep this
    /// order if code compares progress values.
    /// </summary>
    public enum KeyAgreementProgress
    {
        /// <summary>
        /// 未进行密钥协商。
        /// </summary>
        None,

        /// <summary>
        /// 发送公共密钥到响应方。
        /// </summary>
        SendPublicKeyToResponser,

        /// <summary>
        /// 发送公共密钥到请求方。
        /// </summary>
        SendPublicKeyToRequester,

        /// <summary>
        /// 发送私密密钥到响应方。
        /// </summary>
        SendPrivateKeyToResponser,

        /// <summary>
        /// 发送私密密钥到请求方。
        /// </summary>
        SendPrivateKeyToRequester,

        /// <summary>
        /// 完成。
        /// </summary>
        Completed
    }
}
