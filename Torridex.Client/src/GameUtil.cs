/*
 * Tree helper that finds the nearest ancestor of a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace Torridex.Client
{
    public static class GameUtil
    {
        /// <summary>
        /// 沿可视树向上找第一个 T 类型的元素（含 child 本身）；没有时返回 null。
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null)
            {
                T found = child as T;
                if (found != null)
                    return found;
                // Visual and Visual3D nodes climb the visual tree, while other nodes such as text
                // elements climb the logical tree, so the search can pass through document
                // content.
                child = (child is Visual || child is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            }
            return null;
        }
    }
}
