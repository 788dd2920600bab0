/*
 * Enumerations shared across the animation code: the effect chosen for each mesh part, skin add
 * and remove events, action run modes and internal action states.
 */
namespace Torridex.SkeletalAnimation
{
    public enum EffectType
    {
        Standard,
        WithColor,
        AlphaDissolve,
        Simple,
        AlphaSimple,
        /// <summary>
        /// Count has the value 5.
        /// </summary>
        Count
    }

    public enum SkinEventType
    {
        Remove,
        Add,
    }

    public enum ActionRunMode
    {
        OnceReset,
        OnceNoReset,
        Circle,
        DelayCircle,
        Count,
    }
    enum ActionState
    {
        FadeIn,
        Run,
        FadeOut,
        ResetFadeIn,
    }
}
