/*
 * Hooks each registered popup's Opened event and, once the popup content has a presentation
 * source, cancels the device DPI scale with an inverse layout transform.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Duilib
{
    /// <summary>
    /// 让弹出框的内容不随系统 DPI 放大：弹出时按设备变换的倒数缩放其内容。
    /// </summary>
    public class AvoidScaleHelper
    {
        public void RegisterPopup(Popup popup)
        {
            popup.Opened += (sender, e) =>
            {
                var child = popup.Child as FrameworkElement;
                var source = child == null ? null : PresentationSource.FromVisual(child);
                if (source == null || source.CompositionTarget == null)
                    return;
                Matrix m = source.CompositionTarget.TransformToDevice;
                // At 150% scaling M11 and M22 are 1.5, so the content is scaled by about 0.667.
                child.LayoutTransform = new ScaleTransform(1 / m.M11, 1 / m.M22);
            };
        }
    }
}
