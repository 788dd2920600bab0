/*
 * Flag set of collision checks; the values are powers of two, so Ground | Camera gives 6.
 */
using System;

namespace Torridex.Renderer
{
    [Flags]
    public enum CollisionDetectionType
    {
        None = 0,
        Metope = 1,
        Ground = 2,
        Camera = 4
    }
}
