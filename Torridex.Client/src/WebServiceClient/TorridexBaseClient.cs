/*
 * Exposes one shared instance that reports whether WPF rendering lacks hardware acceleration.
 */
using System.Windows.Media;

namespace Torridex.WebServiceClient
{
    /// <summary>
    /// 客户端的显示能力。
    /// </summary>
    public class TorridexBaseClient
    {
        public static readonly TorridexBaseClient Instance = new TorridexBaseClient();

        /// <summary>
        /// 没有硬件加速（渲染层级 0）时，动画逐帧推进。
        /// </summary>
        public bool UseCompositionTargetRendering
        {
            // WPF keeps the rendering tier in the high word of RenderCapability.Tier, so shifting
            // right by 16 leaves 0, 1 or 2.
            get { return (RenderCapability.Tier >> 16) == 0; }
        }
    }
}
