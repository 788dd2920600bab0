/*
 * Declares the pages the start frame can show (login, registration, the community main view and an
 * offline page) and an internal contract for window content. That contract asks for a pair of
 * methods: one that loads content and one that unloads it.
 */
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
    /// The members are numbered from 0 without explicit values: Login 0, Register 1, Main 2,
    /// Offline 3. Their order therefore matters wherever these values are stored or compared.
    /// </summary>
    public enum StartFramePage
    {
        /// <summary>
        /// 登录界面。
        /// </summary>
        Login,

        /// <summary>
        /// 注册界面。
        /// </summary>
        Register,

        /// <summary>
        /// 社区主界面。
        /// </summary>
        Main,


        Offline
    }


    /// <summary>
    /// 窗体的内容。
    /// </summary>
    internal interface IWindowContent
    {
        /// <summary>
        /// 加载内容。
        /// </summary>
        void LoadContent();


        /// <summary>
        /// 卸载内容。
        /// </summary>
        void UnloadContent();
    }



}
