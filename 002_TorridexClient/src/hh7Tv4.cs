using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Torridex.Renderer;
using SceneObject = Torridex.Renderer.SceneObject;
using Torridex.Zdh;
using FileUtil = Torridex.Util.FileUtil;
using MathUtil = Torridex.Util.MathUtil;
using Torridex.Util;
using FiveD = Torridex.Util.FiveD;
using Line2d = Torridex.Util.Line2d;
using Torridex.Service.Data;
using Torridex.SkeletalAnimation;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Microsoft.Win32;
using Hardcodet.Wpf.TaskbarNotification;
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
using MatrixGround = Torridex.Renderer.Voxel.SceneObject.Ground;
using MatrixMountain = Torridex.Renderer.Voxel.SceneObject.Mountain;
using MatrixWeather = Torridex.Renderer.Voxel.SceneObject.Weather;
using System.Windows.Interop;
using MenuItem = System.Windows.Controls.MenuItem;
using Torridex.Renderer.Animation;

namespace Torridex.Client
{
    /// <summary>
    /// The page the start frame shows. The order sets the integer values, so append new pages at
    /// the end if these numbers are stored.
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


        /// <summary>
        /// Shown when the client runs with no server connection.
        /// </summary>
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



    /// <summary>
    /// Panel 顶级菜单按钮的图标类型。
    /// </summary>
    internal enum PanelIconType
    {
        /// <summary>
        /// 主页。
        /// </summary>
        Home = 0,

        /// <summary>
        /// 个人中心。
        /// </summary>
        PersonalCenter = 1,

        /// <summary>
        /// 我送出的礼物。
        /// </summary>
        Present = 2,

        /// <summary>
        /// 二频道导航按钮。
        /// </summary>
        Chamber = 3,
    }
}
