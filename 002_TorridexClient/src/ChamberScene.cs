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
    /// 厅频道渲染的场景
    /// </summary>
    public partial class ChamberScene : SceneManager
    {
        /// <summary>
        /// 正在加载的资源数量
        /// </summary>
        public int LoadingAssetCount { get; set; }

        /// <summary>
        /// 场景渲染器
        /// </summary>
        public ChamberRenderer Renderer { get { return m_ChamberRenderer; } }

        /// <summary>
        /// 适用于角色的实体管理器
        /// </summary>
        internal SpecialEntityManager Sem { get { return m_Sem; } }

        /// <summary>
        /// 场景值
        /// </summary>
        public int SceneValue { get; set; }

        /// <summary>
        /// 角色颜色种类
        /// </summary>
        public int ColourAssortment { get; set; }

        /// <summary>
        /// 场景类型
        /// </summary>
        internal ChamberSceneType SceneType { get; set; }

        /// <summary>
        /// 减少正在加载的资源数量
        /// </summary>
        public void DecrementLoadingAssetCount()
        {
            // The counter is shared with asset loads that may finish on other threads, so the
            // decrement takes the same lock as the increment; a bare --LoadingAssetCount would not
            // be atomic and could lose updates. Nothing stops it going below zero if a load is
            // reported done twice.
            lock (m_LoadingAssetCountLock)
                --LoadingAssetCount;
        }

        /// <summary>
        /// 增加正在加载的资源数量
        /// </summary>
        public void IncrementLoadingAssetCount()
        {
            // Call this once for each asset load begun, matched by exactly one
            // DecrementLoadingAssetCount, so the count returns to zero only when every load has
            // finished. The public setter bypasses this lock.
            lock (m_LoadingAssetCountLock)
                ++LoadingAssetCount;
        }

        /// <summary>
        /// 渲染场景
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Render(GameTime gameTime)
        {
            // Adds nothing to the base render yet; it is the place for hall-specific drawing,
            // which should keep calling base.Render first so the shared scene is still drawn.
            base.Render(gameTime);
        }
    }
}
