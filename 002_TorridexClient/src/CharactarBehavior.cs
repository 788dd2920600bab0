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
    /// 交谈方式。
    /// </summary>
    public enum CharactarBehavior
    {
        /// <summary>
        /// 0 无交谈。
        /// </summary>
        None,
        /// <summary>
        /// 1 站立。
        /// </summary>
        stand,
        /// <summary>
        /// 2 跑。
        /// </summary>
        run,
        /// <summary>
        /// 3 走。
        /// </summary>
        walk,
        /// <summary>
        /// 4 交谈。
        /// </summary>
        talk,
        /// <summary>
        /// 6 打招呼。
        /// </summary>
        hello = 6,
        /// <summary>
        /// 7 告别。
        /// </summary>
        bye,
        /// <summary>
        /// 8 点头。
        /// </summary>
        nod,
        /// <summary>
        /// 9 赞同。
        /// </summary>
        thumb,
        /// <summary>
        /// 10 OK。
        /// </summary>
        ok,
        /// <summary>
        /// 11 鼓掌。
        /// </summary>
        applaud,
        /// <summary>
        /// 12 大笑。
        /// </summary>
        laughter,
        /// <summary>
        /// 13 摇头。
        /// </summary>
        shake_head,
        /// <summary>
        /// 14 耸肩。
        /// </summary>
        shrug_shoulders,
        /// <summary>
        /// 32 站着思考。
        /// </summary>
        idle_0 = 32,
        /// <summary>
        /// 33 站着无聊。
        /// </summary>
        idle_1,
        /// <summary>
        /// 34 站着等待。
        /// </summary>
        idle_2,
        /// <summary>
        /// 35 站着其它。
        /// </summary>
        idle_3,
        /// <summary>
        /// 36 站着抬手肘。
        /// </summary>
        idle_4,
        /// <summary>
        /// 48 座椅就坐过程动画 炉石圆桌。
        /// </summary>
        sit_0 = 48,
        /// <summary>
        /// 49 坐椅片刻后自动播放动作 炉石圆桌。
        /// </summary>
        sit_0_idle,
        /// <summary>
        /// 50 座椅就坐过程动画 火炬之光中会。
        /// </summary>
        sit_1,
        /// <summary>
        /// 51 坐椅片刻后自动播放动作 火炬之光中会。
        /// </summary>
        sit_1_idle,
        /// <summary>
        /// 52 座椅就坐过程动画 龙爪光之厅。
        /// </summary>
        sit_2,
        /// <summary>
        /// 53 坐椅片刻后自动播放动作 龙爪光之厅。
        /// </summary>
        sit_2_idle,
        /// <summary>
        /// 64 跪地过程。
        /// </summary>
        sit_ground_proc = 64,
        /// <summary>
        /// 65 待其自动播放片刻后进入的跪地状态。
        /// </summary>
        sit_ground,
        /// <summary>
        /// 66 侧躺过程。
        /// </summary>
        lay_side_ground_proc,
        /// <summary>
        /// 67 侧躺姿态。
        /// </summary>
        lay_side_ground,
        /// <summary>
        /// 68 躺地。
        /// </summary>
        lay_ground,
        /// <summary>
        /// 69 趴地。
        /// </summary>
        prostrate_ground
    }
}
