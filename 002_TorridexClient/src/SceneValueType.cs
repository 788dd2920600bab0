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
    /// 场景值类型，表示场景值顺序。
    /// </summary>
    public enum SceneValueType
    {
        /// <summary>
        /// 默认值。
        /// </summary>
        None,

        /// <summary>
        /// 升序。
        /// </summary>
        Ascending,

        /// <summary>
        /// 降序。
        /// </summary>
        Descending
    }
}
