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
    /// 文件传输操作方式。
    /// </summary>
    public enum FileTransferNetOperate
    {
        /// <summary>
        /// 请求传输。
        /// </summary>
        Request,

        /// <summary>
        /// 取消传输。
        /// </summary>
        Cancel,

        /// <summary>
        /// 拒绝接收。
        /// </summary>
        Refuse,

        /// <summary>
        /// 发送作业。
        /// </summary>
        Send,

        /// <summary>
        /// 接收作业。
        /// </summary>
        Receive
    }


    /// <summary>
    /// 文件传输状态。
    /// </summary>
    public enum FileTransferState
    {
        /// <summary>
        /// 发送请求。
        /// </summary>
        RequestSend,

        /// <summary>
        /// 接收请求。
        /// </summary>
        RequestReceive,

        /// <summary>
        /// 正在上传。
        /// </summary>
        Sending,

        /// <summary>
        /// 正在下载。
        /// </summary>
        Receiving,

        /// <summary>
        /// 发送完毕。
        /// </summary>
        CompletedSend,

        /// <summary>
        /// 接收完毕。
        /// </summary>
        CompletedReceive,

        /// <summary>
        /// 请求从数据库进行下载。
        /// </summary>
        ReqeustDownload,

        /// <summary>
        /// 从数据库下载。
        /// </summary>
        Downloading,

        /// <summary>
        /// 从数据库下载完毕。
        /// </summary>
        CompletedDownload,

        /// <summary>
        /// 取消。
        /// </summary>
        Cancel,

        /// <summary>
        /// 拒绝。
        /// </summary>
        Refuse
    }
}
