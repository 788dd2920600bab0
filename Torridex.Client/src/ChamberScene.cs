using Microsoft.Xna.Framework;
using Torridex.Renderer;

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
