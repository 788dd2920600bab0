/*
 * Three- or two-dimensional space, implicitly numbered 0 and 1.
 */
using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    public enum SpaceType
    {
        ThreeDimension,
        TwoDimension,
    }

}
