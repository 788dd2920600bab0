using System.Windows;

namespace Torridex.Client
{
    /// <summary>
    /// 弹出提示的位置。
    /// </summary>
    public static class TipPoint
    {
        /// <summary>
        /// 在目标之外（正上方、左边对齐）放下大小为 size 的弹出内容；坐标相对于目标的左上角，
        /// 供 Popup 的 CustomPopupPlacementCallback 使用。
        /// </summary>
        public static Point GetOutAtPoint(UIElement target, Size size)
        {
            return new Point(0, -size.Height);
        }
    }
}
