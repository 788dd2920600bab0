/*
 * Selects among four effect kinds, with explicit values 0 to 3.
 */
namespace Torridex.Renderer
{
    //http://xboxforums.create.msdn.com/forums/t/7755.aspx
    public enum EffectDescription
    {
        Basic = 0,
        DualTexture = 1,
        AlphaTest = 2,
        EnvironmentMap = 3
    }
}
