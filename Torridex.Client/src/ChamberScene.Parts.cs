/*
 * Holds the scene's renderer and special-entity manager, both set once in the constructor, along
 * with a lock for the loading-asset count and the gallery list and scope planes that the rest of
 * the partial class reads and fills.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Torridex.Service.Data;

namespace Torridex.Client
{
    /// <summary>
    /// 场景的渲染器、特殊实体与加载计数。
    /// </summary>
    public partial class ChamberScene
    {
        private readonly ChamberRenderer m_ChamberRenderer;
        private readonly SpecialEntityManager m_Sem;
        private readonly object m_LoadingAssetCountLock = new object();

        public ChamberScene(ChamberRenderer renderer)
        {
            m_ChamberRenderer = renderer;
            m_Sem = new SpecialEntityManager(this);
        }

        /// <summary>
        /// 频道的图厅元素（相框中显示的图片）。
        /// </summary>
        internal List<SpecialGallery> CloseListSpecialGallery { get; } = new List<SpecialGallery>();

        /// <summary>
        /// 场景范围的各个面，嵌入媒体可以投在上面。
        /// </summary>
        public Matrix[] ScopePlanes { get; set; } = new Matrix[0];
    }
}
