/*
 * Runs a one-off transition on a WPF element: sliding it in horizontally from one element-width
 * away, or fading its opacity from 1 to 0. The start value, target object and property are chosen
 * first. Then either a per-frame handler on CompositionTarget.Rendering interpolates linearly
 * until the duration has passed, or a DoubleAnimation is added to the caller's storyboard and
 * started.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Torridex.Client
{
    /// <summary>
    /// 界面元素的过渡动画。
    /// </summary>
    public static class Animation
    {
        /// <summary>
        /// 滑入：从元素宽度之外平移到原位；淡出：不透明度从 1 到 0。
        /// useCompositionTargetRendering 为真时逐帧（CompositionTarget.Rendering）推进，否则由 sb 播放。
        /// </summary>
        public static void Transform(Storyboard sb, FrameworkElement element, bool useCompositionTargetRendering, MfTransitionType type, TimeSpan duration)
        {
            // An unset Width is NaN, so the laid-out ActualWidth is used instead. Example: a
            // 200-wide element sliding in from the right starts at X = 200, and from the left at
            // -200.
            double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            double from;
            DependencyObject target;
            DependencyProperty property;
            if (type == MfTransitionType.FadeOut)
            {
                from = 1;
                target = element;
                property = UIElement.OpacityProperty;
            }
            else
            {
                // Any slide type other than SlideInFromRight starts from the left.
                from = type == MfTransitionType.SlideInFromRight ? width : -width;
                TranslateTransform translate = new TranslateTransform(from, 0);
                element.RenderTransform = translate;
                target = translate;
                property = TranslateTransform.XProperty;
            }
            double to = 0;
            if (type != MfTransitionType.FadeOut)
            {
                // 之前淡出留下的不透明度
                element.BeginAnimation(UIElement.OpacityProperty, null);
                // A held fade-out animation would mask this local value, which is why the
                // animation is cleared on the line above first.
                element.Opacity = 1;
            }

            if (useCompositionTargetRendering)
            {
                DateTime start = DateTime.Now;
                EventHandler rendering = null;
                rendering = (sender, e) =>
                {
                    // Progress is clamped to 1, so the last frame lands exactly on the target and
                    // then unhooks the handler. Example: halfway through a 400 ms slide from 200,
                    // X is 100.
                    double progress = Math.Min(1, (DateTime.Now - start).TotalMilliseconds / duration.TotalMilliseconds);
                    target.SetValue(property, from + (to - from) * progress);
                    if (progress >= 1)
                        CompositionTarget.Rendering -= rendering;
                };
                CompositionTarget.Rendering += rendering;
                return;
            }

            DoubleAnimation animation = new DoubleAnimation(from, to, new Duration(duration));
            Storyboard.SetTarget(animation, element);
            // The path resolves through the element to the TranslateTransform installed above, so
            // the storyboard animates that same transform.
            Storyboard.SetTargetProperty(animation, type == MfTransitionType.FadeOut
                ? new PropertyPath(UIElement.OpacityProperty)
                : new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
            sb.Children.Add(animation);
            sb.Begin();
        }
    }
}
