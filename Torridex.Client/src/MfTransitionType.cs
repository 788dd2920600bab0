/*
 * Names the three ways a UI element can slide in or fade out.
 */
namespace Torridex.Client
{
    /// <summary>
    /// 界面元素出现或消失的过渡方式。
    /// </summary>
    public enum MfTransitionType
    {
        SlideInFromRight,
        SlideInFromLeft,
        FadeOut
    }
}
