/*
 * Keyframe transform kinds: whole matrix, full translation, or a single-axis translation or
 * rotation, numbered 0 to 7.
 */
namespace Torridex.Renderer
{
    public enum KeyframeTransformType
    {
        Matrix = 0,
        Translation = 1,
        TranslationX = 2,
        TranslationY = 3,
        TranslationZ = 4,
        RotationX = 5,
        RotationY = 6,
        RotationZ = 7,
    }
}
